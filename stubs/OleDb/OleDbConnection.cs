// Stand-in for the Jet OLE DB provider (Microsoft.Jet.OLEDB.4.0), which Mono does not implement.
// Compiled into HouseExtract.exe only. The .mdb file it names holds a SQLite database: the
// connection converts to a SQLiteConnection on that file, so MELVITIA.Data takes its SQLite branch.
using System.Data.Common;
using System.Data.SQLite;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        private readonly string dataSource;

        public OleDbConnection(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            // Jet takes Windows paths; SQLite opens the file by its own path rules.
            dataSource = builder["Data Source"].ToString().Replace('\\', '/');
        }

        public static implicit operator DbConnection(OleDbConnection connection)
        {
            return new SQLiteConnection(string.Format("Data Source={0};FailIfMissing=true;", connection.dataSource));
        }
    }
}
