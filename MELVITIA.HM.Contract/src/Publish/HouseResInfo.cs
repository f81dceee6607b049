/*
 * Holds one house listing for publishing as a mutable set of values. Each value sits in a private
 * field behind a get/set property that reads or writes it with no checks or conversion. Room
 * counts, areas and price are kept as text, so parsing and validation fall to whoever reads them.
 * The listing also carries a HouseResPic list and a PublishUserInfo contact, both held by
 * reference. It has separate village ID and name pairs for three other websites, apart from its
 * own VillageName.
 */
using System.Collections.Generic;

namespace MELVITIA.HM.Contract.Publish
{
  /// <summary>
  /// A new instance starts with every string null and both HousePic and UserInfo null, because
  /// nothing here fills in defaults.
  /// </summary>
  public class HouseResInfo
    {
        /// <summary>
        /// 房源编码
        /// </summary>
        private string _ID;
        /// <summary>
        /// 出售、出租标志
        /// </summary>
        private string _publishType;
        /// <summary>
        /// 标题
        /// </summary>
        private string _title;
        /// <summary>
        /// 楼盘名
        /// </summary>
        private string _villageName;
        /// <summary>
        /// 详细地址
        /// </summary>
        private string _detialAddress;
        /// <summary>
        /// 区域
        /// </summary>
        private string _areaAddress;
        /// <summary>
        /// 板块
        /// </summary>
        private string _roadAddress;
        /// <summary>
        /// 房型
        /// </summary>
        private string _suiteType;
        /// <summary>
        /// 厅室
        /// </summary>
        private string _subSuiteType;
        /// <summary>
        /// 卧室数
        /// </summary>
        private string _bedRoomNum;
        /// <summary>
        /// 客厅数
        /// </summary>
        private string _livingRoomNum;
        /// <summary>
        /// 卫生间数
        /// </summary>
        private string _bathRoomNum;
        /// <summary>
        /// 朝向
        /// </summary>
        private string _orientations;
        /// <summary>
        /// 楼层
        /// </summary>
        private string _floor;
        /// <summary>
        /// 建筑面积
        /// </summary>
        private string _buildingArea;
        /// <summary>
        /// 使用面积
        /// </summary>
        private string _usableArea;
        /// <summary>
        /// 价格
        /// </summary>
        private string _price;
        /// <summary>
        /// 计价单位
        /// </summary>
        private string _units;
        /// <summary>
        /// 建造时间
        /// </summary>
        private string _buildingTime;
        /// <summary>
        /// 物业配套
        /// </summary>
        private string _infrastructure;
        /// <summary>
        /// 装修程度
        /// </summary>
        private string _decorateDegree;
        /// <summary>
        /// 房子配套
        /// </summary>
        private string _houseEquipment;
        /// <summary>
        /// 周边配套
        /// </summary>
        private string _surroundingEquipment;
        /// <summary>
        /// 产权性质
        /// </summary>
        private string _property;
        /// <summary>
        /// 评估服务
        /// </summary>
        private string _assessmentServices;
        /// <summary>
        /// 建筑结构
        /// </summary>
        private string _buildingStructure;
        /// <summary>
        /// 建筑性质
        /// </summary>
        private string _buildingProperties;
        /// <summary>
        /// 委托有效期
        /// </summary>
        private string _effectiveDay;
        /// <summary>
        /// 备注
        /// </summary>
        private string _memo;
        /// <summary>
        /// 用户编码
        /// </summary>
        private string _userId;
        /// <summary>
        /// 安居客网站楼盘ID
        /// </summary>
        private string _ajkVillageId;
        /// <summary>
        /// 安居客网站楼盘名称
        /// </summary>
        private string _ajkVillageName;
        /// <summary>
        /// 售房帮网站楼盘ID
        /// </summary>
        private string _sfbVillageId;
        /// <summary>
        /// 售房帮网站楼盘名称
        /// </summary>
        private string _sfbVillageName;
        /// <summary>
        /// 乡们福出网站楼盘ID
        /// </summary>
        private string _xmfcwVillageId;
        /// <summary>
        /// 乡们福出网站楼盘名称
        /// </summary>
        private string _xmfcwVillageName;
        /// <summary>
        /// 房源图片集合
        /// </summary>
        private List<HouseResPic> _housepic;
        /// <summary>
        /// 用户信息
        /// </summary>
        private PublishUserInfo _userInfo;
        /// <summary>
        /// 发布到各个网站详细链接
        /// </summary>
        private string _publishUrl;
        /// <summary>
        /// 网络信息ID
        /// </summary>
        private string _webPublishID;

        /// <summary>
        /// ID is an opaque string key with no check for null, empty or duplicate values, so keeping
        /// it unique is up to the code that assigns it.
        /// </summary>
        public string ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        /// <summary>
        /// Any string is accepted for the sale-or-rent flag, and nothing restricts it to particular
        /// codes, so readers must handle unexpected values.
        /// </summary>
        public string PublishType
        {
            get { return _publishType; }
            set { _publishType = value; }
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        public string VillageName
        {
            get { return _villageName; }
            set { _villageName = value; }
        }

        public string DetialAddress
        {
            get { return _detialAddress; }
            set { _detialAddress = value; }
        }

        public string AreaAddress
        {
            get { return _areaAddress; }
            set { _areaAddress = value; }
        }

        public string RoadAddress
        {
            get { return _roadAddress; }
            set { _roadAddress = value; }
        }

        public string SuiteType
        {
            get { return _suiteType; }
            set { _suiteType = value; }
        }

        /// <summary>
        /// SubSuiteType is stored apart from the room counts below, and setting one never updates
        /// the others, so callers must keep them consistent.
        /// </summary>
        public string SubSuiteType
        {
            get { return _subSuiteType; }
            set { _subSuiteType = value; }
        }

        /// <summary>
        /// Room counts are strings, so non-numeric text is accepted; parse with a tolerant call
        /// such as int.TryParse, which returns false for "".
        /// </summary>
        public string BedRoomNum
        {
            get { return _bedRoomNum; }
            set { _bedRoomNum = value; }
        }

        public string LivingRoomNum
        {
            get { return _livingRoomNum; }
            set { _livingRoomNum = value; }
        }

        public string BathRoomNum
        {
            get { return _bathRoomNum; }
            set { _bathRoomNum = value; }
        }

        public string Orientations
        {
            get { return _orientations; }
            set { _orientations = value; }
        }

        public string Floor
        {
            get { return _floor; }
            set { _floor = value; }
        }

        /// <summary>
        /// Both areas are unchecked text, so compare them only after parsing: as strings, "100"
        /// sorts before "90".
        /// </summary>
        public string BuildingArea
        {
            get { return _buildingArea; }
            set { _buildingArea = value; }
        }

        public string UsableArea
        {
            get { return _usableArea; }
            set { _usableArea = value; }
        }

        /// <summary>
        /// Price has no unit of its own, because Units holds the pricing unit separately, so read
        /// the two together.
        /// </summary>
        public string Price
        {
            get { return _price; }
            set { _price = value; }
        }

        public string Units
        {
            get { return _units; }
            set { _units = value; }
        }

        /// <summary>
        /// BuildingTime is text rather than a date type, so no date format is enforced.
        /// </summary>
        public string BuildingTime
        {
            get { return _buildingTime; }
            set { _buildingTime = value; }
        }

        public string Infrastructure
        {
            get { return _infrastructure; }
            set { _infrastructure = value; }
        }

        public string DecorateDegree
        {
            get { return _decorateDegree; }
            set { _decorateDegree = value; }
        }

        public string HouseEquipment
        {
            get { return _houseEquipment; }
            set { _houseEquipment = value; }
        }

        public string SurroundingEquipment
        {
            get { return _surroundingEquipment; }
            set { _surroundingEquipment = value; }
        }

        public string Property
        {
            get { return _property; }
            set { _property = value; }
        }

        public string AssessmentServices
        {
            get { return _assessmentServices; }
            set { _assessmentServices = value; }
        }

        public string BuildingStructure
        {
            get { return _buildingStructure; }
            set { _buildingStructure = value; }
        }

        public string BuildingProperties
        {
            get { return _buildingProperties; }
            set { _buildingProperties = value; }
        }

        /// <summary>
        /// EffectiveDay is free text, and no expiry is computed or checked from it.
        /// </summary>
        public string EffectiveDay
        {
            get { return _effectiveDay; }
            set { _effectiveDay = value; }
        }

        public string Memo
        {
            get { return _memo; }
            set { _memo = value; }
        }

        /// <summary>
        /// UserId and UserInfo are never cross-checked, so one object can hold an id for one user
        /// and contact details for another.
        /// </summary>
        public string UserId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        /// <summary>
        /// The three site ID/name pairs are independent of each other and of VillageName, so an ID
        /// may appear without its name.
        /// </summary>
        public string AJKVillageID
        {
            get { return _ajkVillageId; }
            set { _ajkVillageId = value; }
        }

        public string AJKVillageName
        {
            get { return _ajkVillageName; }
            set { _ajkVillageName = value; }
        }

        public string SFBVillageID
        {
            get { return _sfbVillageId; }
            set { _sfbVillageId = value; }
        }

        public string SFBVillageName
        {
            get { return _sfbVillageName; }
            set { _sfbVillageName = value; }
        }

        public string XMFCWVillageID
        {
            get { return _xmfcwVillageId; }
            set { _xmfcwVillageId = value; }
        }

        public string XMFCWVillageName
        {
            get { return _xmfcwVillageName; }
            set { _xmfcwVillageName = value; }
        }

        /// <summary>
        /// The getter returns the stored list itself, not a copy, so adding pictures through it
        /// changes this listing; it is null until assigned, so check it before iterating.
        /// </summary>
        public List<HouseResPic> HousePic
        {
            get { return _housepic; }
            set { _housepic = value; }
        }

        /// <summary>
        /// The same PublishUserInfo instance is stored and returned by reference, and it is null
        /// until set.
        /// </summary>
        public PublishUserInfo UserInfo
        {
            get { return _userInfo; }
            set { _userInfo = value; }
        }

        /// <summary>
        /// PublishUrl is one string even though its field comment speaks of links to each site, so
        /// combining or splitting several links happens elsewhere.
        /// </summary>
        public string PublishUrl
        {
            get { return _publishUrl; }
            set { _publishUrl = value; }
        }

        /// <summary>
        /// 网络信息Id
        /// </summary>
        public string WebPublishID
        {
            // PublishSiteInfo has a property with the same name, but nothing here links or copies
            // between the two.
            get { return _webPublishID; }
            set { _webPublishID = value; }
        }
    }
}
