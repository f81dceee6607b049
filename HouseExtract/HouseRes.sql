-- The local database HouseRes.mdb (a SQLite file here): the listings a collection run stores.
CREATE TABLE PR_HM_HouseResTemp (
  ID INTEGER PRIMARY KEY AUTOINCREMENT,
  ResUrl TEXT,
  PublishType TEXT,
  Title TEXT,
  Address TEXT,
  Price INTEGER,
  VillageName TEXT,
  Remark TEXT,
  SiteName TEXT,
  ExtractTime DATETIME
);
