using System.Data;
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SQLite;
using System.Collections;

namespace MELVITIA.Data
{
    /// <summary>
    /// 訪問資料庫的緊密型Ado.Net訪問模型
    /// </summary>
    public class DataAccess
    {
        #region 定義資料庫訪問屬性

        DbConnection connection;
        int timeOut;
        int pageSize;
        string quotePrefix;
        string quoteSuffix;
        MissingSchemaAction missingSchemaAction;
        MissingMappingAction missingMappingAction;
        SchemaType schemaType;

        #endregion

        #region 數據源訪問緊密連接需要的事件

        // Private state for Event
        private FillErrorEventHandler m_FillErrorEventHandler;
        private RowUpdatedEventHandler m_RowUpdatedEventHandler;
        private RowUpdatingEventHandler m_RowUpdatingEventHandler;

        // Define a delegate for these events
        public delegate void RowUpdatedEventHandler(object sender,
                                 System.Data.Common.RowUpdatedEventArgs e);
        public delegate void RowUpdatingEventHandler(object sender,
                                 System.Data.Common.RowUpdatingEventArgs e);

        // The event it self
        public event FillErrorEventHandler FillError
        {
            add { m_FillErrorEventHandler += value; }
            remove { m_FillErrorEventHandler -= value; }
        }

        public event RowUpdatedEventHandler RowUpdated
        {
            add { m_RowUpdatedEventHandler += value; }
            remove { m_RowUpdatedEventHandler -= value; }
        }

        public event RowUpdatingEventHandler RowUpdating
        {
            add { m_RowUpdatingEventHandler += value; }
            remove { m_RowUpdatingEventHandler -= value; }
        }

        protected void OnFillError(object sender, System.Data.FillErrorEventArgs e)
        {
            if (m_FillErrorEventHandler != null)
            {
                m_FillErrorEventHandler(sender, e);
            }
        }

        protected void OnRowUpdated(object sender, System.Data.Common.RowUpdatedEventArgs e)
        {
            if (m_RowUpdatedEventHandler != null)
            {
                m_RowUpdatedEventHandler(sender, e);
            }
        }

        protected void OnRowUpdating(object sender, System.Data.Common.RowUpdatingEventArgs e)
        {
            if (m_RowUpdatingEventHandler != null)
            {
                m_RowUpdatingEventHandler(sender, e);
            }
        }

        #endregion

        #region dataReaderList 

        /// <summary>
        /// Keys are SQL text and values are open readers. A reader is closed and removed once its
        /// last page is read, or when the same text runs again.
        /// </summary>
        private Hashtable dataReaderList = new Hashtable();

        /// <summary>
        /// Keys are SQL text and values are the number of rows its cached reader has passed.
        /// </summary>
        private Hashtable dataReaderRowList = new Hashtable();
        #endregion

        #region 緊密型的資料庫連接屬性

        /// <summary>
        /// 用於分頁檢索的每頁數據量大小
        /// </summary>
        public int PageSize
        {
            get { return pageSize; }
            set { pageSize = value; }
        }

        /// <summary>
        /// 數據庫連接字符串屬性
        /// </summary>
        public string ConnectionString
        {
            get { return Connection.ConnectionString; }
        }

        /// <summary>
        /// 數據庫連接屬性
        /// </summary>
        public DbConnection Connection
        {
            get { return connection; }
            set { connection = value; }
        }

        /// <summary>
        /// 數據命令執行超時時間屬性
        /// <remarks>默認為無限（int.MaxValue）</remarks>
        /// </summary>
        public int TimeOut
        {
            get { return timeOut; }
            set { timeOut = value; }
        }

        /// <summary>
        /// 貼封前綴
        /// </summary>
        public string QuotePrefix
        {
            get { return quotePrefix; }
            set { quotePrefix = value; }
        }

        /// <summary>
        /// 貼封後綴
        /// </summary>
        public string QuoteSuffix
        {
            get { return quoteSuffix; }
            set { quoteSuffix = value; }
        }

        /// <summary>
        /// 結果表格架構映射動作屬性
        /// </summary>
        public MissingMappingAction MissingMappingAction
        {
            get { return missingMappingAction; }
            set { missingMappingAction = value; }
        }

        /// <summary>
        /// 數據庫新舊架構不一致動作屬性
        /// </summary>
        public MissingSchemaAction MissingSchemaAction
        {
            get { return missingSchemaAction; }
            set { missingSchemaAction = value; }
        }

        /// <summary>
        /// 結果表格架構類型屬性
        /// </summary>
        public SchemaType SchemaType
        {
            get { return schemaType; }
            set { schemaType = value; }
        }

        #endregion

        #region 緊密型ADO.net操作資料庫對象的創建

        /// <summary>
        /// ADO.net操作相應資料庫的數據適配器對象
        /// </summary>
        /// <returns>返回相應的DataAdapter或者其繼承類</returns>
        public DbDataAdapter CreateDataAdapter()
        {
            DbDataAdapter da = null;

            // The adapter type has to match the connection type, because each provider adapter
            // only accepts its own command types.
            if (Connection is OleDbConnection)
            {
                da = new OleDbDataAdapter();
                ((OleDbDataAdapter)da).RowUpdated += new OleDbRowUpdatedEventHandler(OnRowUpdated);
                ((OleDbDataAdapter)da).RowUpdating += new OleDbRowUpdatingEventHandler(OnRowUpdating);
            }
            else if (Connection is OdbcConnection)
            {
                da = new OdbcDataAdapter();
                ((OdbcDataAdapter)da).RowUpdated += new OdbcRowUpdatedEventHandler(OnRowUpdated);
                ((OdbcDataAdapter)da).RowUpdating += new OdbcRowUpdatingEventHandler(OnRowUpdating);
            }
            else if (Connection is SqlConnection)
            {
                da = new SqlDataAdapter();
                ((SqlDataAdapter)da).RowUpdated += new SqlRowUpdatedEventHandler(OnRowUpdated);
                ((SqlDataAdapter)da).RowUpdating += new SqlRowUpdatingEventHandler(OnRowUpdating);
            }
            else if (Connection is SQLiteConnection)
            {
                // The SQLite adapter raises FillError only; its row update events are not
                // forwarded to this object's RowUpdated and RowUpdating events.
                da = new SQLiteDataAdapter();
            }

            if (da != null)
            {
                da.FillError += new System.Data.FillErrorEventHandler(OnFillError);
            }

            // Throws a NullReferenceException for a connection of any other type, since da is
            // still null here.
            da.MissingSchemaAction = this.MissingSchemaAction;
            da.MissingMappingAction = this.missingMappingAction;

            return da;
        }

        /// <summary>
        /// ADO.net操作相應資料庫的數據庫訪問命令對象
        /// </summary>
        /// <returns>返回相應的DbCommand或者其繼承類</returns>
        public DbCommand CreateCommand()
        {
            DbCommand cmd = null;
            if (Connection is OleDbConnection)
            {
                cmd = new OleDbCommand();
            }
            else if (Connection is OdbcConnection)
            {
                cmd = new OdbcCommand();
            }
            else if (Connection is SqlConnection)
            {
                cmd = new SqlCommand();
            }
            else if (Connection is SQLiteConnection)
            {
                cmd = new SQLiteCommand();
            }

            if (cmd != null)
            {
                cmd.Connection = Connection;

            }

            // TimeOut defaults to int.MaxValue in both constructors, which effectively means no
            // command timeout.
            cmd.CommandTimeout = TimeOut;

            return cmd;
        }

        /// <summary>
        /// ADO.net操作相應資料庫命令構造器
        /// </summary>
        /// <returns>返回相應DbCommandBuilder或者其繼承類</returns>
        public DbCommandBuilder CreateCommandBuidler()
        {
            DbCommandBuilder dcb = null;
            if (Connection is OleDbConnection)
            {
                dcb = new OleDbCommandBuilder();
            }
            // These are separate ifs, unlike the adapter and command factories, but each
            // connection matches at most one of the types.
            if (Connection is OdbcConnection)
            {
                dcb = new OdbcCommandBuilder();
            }
            if (Connection is SqlConnection)
            {
                dcb = new SqlCommandBuilder();
            }

            if (Connection is SQLiteConnection)
            {
                dcb = new SQLiteCommandBuilder();
            }

            // Null quote settings leave the provider's own defaults in place.
            if (this.QuotePrefix != null)
                dcb.QuotePrefix = this.QuotePrefix;
            if (this.QuoteSuffix != null)
                dcb.QuoteSuffix = this.QuoteSuffix;

            return dcb;
        }

        #endregion

        #region 獲取表格架構對象

        #region 根據dataReader創建DataSet和DataTable

        /// <summary>
        /// 根據dataReader和頁號創建DataSet
        /// </summary>
        /// <param name="sql">SQL語句</param>
        /// <param name="pageCount">每頁的數據量</param>
        /// <param name="page">頁號</param>
        /// <param name="srcTable">表名</param>
        /// <param name="isFinish">返回是否有下一頁</param>
        /// <returns></returns>
        public DataSet GetDataSetByDataReader(string sql, int pageCount, int page, ref bool isFinish, string srcTable)
        {
            DbDataReader dbDataReader = dataReaderList[sql] as DbDataReader;
            int readerPage = page;
            // Readers are cached by the exact SQL text, so a call for the page right after the one
            // last read with the same text continues reading the same open reader instead of
            // running the query again; another page, or a reader closed since (a closed connection
            // ends its readers), runs it again.
            if (dbDataReader != null && !dbDataReader.IsClosed && Connection.State == ConnectionState.Open
                && (int)dataReaderRowList[sql] == pageCount * page)
            {
                // The cached reader stands at the page's first row.
                readerPage = 0;
            }
            else
            {
                if (dbDataReader != null && Connection.State == ConnectionState.Open)
                    dbDataReader.Close();
                dbDataReader = GetDataReader(sql);
                dataReaderList[sql] = dbDataReader;
            }

            DataSet ds = GetDataTableByDataReader(dbDataReader, readerPage, pageCount, srcTable, ref isFinish);
            dataReaderRowList[sql] = pageCount * (page + 1);
            if (isFinish)
            {
                dbDataReader.Close();
                dataReaderList.Remove(sql);
            }

            return ds;
        }

        /// <summary>
        /// 根據dataReader和頁號創建DataSet
        /// </summary>
        /// <param name="sql">SQL語句</param>
        /// <param name="pageCount">每頁的數據量</param>
        /// <param name="page">頁號</param>
        /// <param name="isFinish">返回是否有下一頁</param>
        /// <returns></returns>
        public DataSet QueryWithPageByDataReader(string sql, int pageCount, int page, ref bool isFinish)
        {
            return QueryWithPageByDataReader(sql, pageCount, page, "Table1", ref isFinish);
        }

        /// <summary>
        /// 根據dataReader和頁號創建DataSet
        /// </summary>
        /// <param name="sql">SQL語句</param>
        /// <param name="pageCount">每頁的數據量</param>
        /// <param name="page">頁號</param>
        /// <param name="srcTable">表名</param>
        /// <param name="isFinish">返回是否有下一頁</param>
        /// <returns></returns>
        public DataSet QueryWithPageByDataReader(string sql, int pageCount, int page, string srcTable, ref bool isFinish)
        {
            // Pages are zero-based. Example: pageCount 10, page 2 gives StartRecord 20 and
            // endRecord 30, i.e. the 21st to 30th rows.
            int StartRecord = pageCount * page;
            int endRecord = StartRecord + pageCount;
            DataSet ds = GetDataReader(sql, StartRecord, endRecord, srcTable);


            int count = ds.Tables[0].Rows.Count;

            // A page with fewer rows than pageCount is taken as the last one; a last page that is
            // exactly full reports false, and only the next, empty page reports true.
            isFinish = count < pageCount ? true : false;


            return ds;
        }

        /// <summary>
        /// 根據dataReader和頁號創建DataSet
        /// </summary>
        /// <param name="dbDataReader">dataReader</param>
        /// <param name="pageCount">每頁的數據量</param>
        /// <param name="page">頁號</param>
        /// <param name="isFinish">返回是否有下一頁</param>
        /// <returns></returns>
        private DataSet GetDataTableByDataReader(DbDataReader dbDataReader, int page, int pageCount, string srcTable, ref bool isFinish)
        {
            // Same zero-based page arithmetic as the public paging methods: page 0 covers rows 0
            // to pageCount - 1.
            int StartRecord = pageCount * page;
            int endRecord = StartRecord + pageCount;
            DataSet ds = GetDataTableByDataReader(dbDataReader, StartRecord, endRecord, srcTable);

            int count = ds.Tables[0].Rows.Count;

            isFinish = count < pageCount ? true : false;

            return ds;
        }

        /// <summary>
        /// 根據dataReader創建DataSet
        /// </summary>
        /// <param name="dbDataReader">dataReader</param>
        /// <param name="startRecord">開始位置</param>
        /// <param name="endRecord">結束位置</param>
        /// <param name="srcTable">表名</param>
        /// <returns></returns>
        private DataSet GetDataTableByDataReader(DbDataReader dbDataReader, int startRecord, int endRecord, string srcTable)
        {
            DataSet ds = new DataSet();
            DataTable dataTable = new DataTable(srcTable);

            ds.Tables.Add(dataTable);

            // 取架構表
            DataTable dt = dbDataReader.GetSchemaTable();
            // Each schema row describes one result column; its ColumnName and DataType give the
            // DataTable the same shape as the query result.
            foreach (DataRow dr in dt.Rows)
            {
                DataColumn col = new DataColumn(dr["ColumnName"].ToString(), dr["DataType"] as Type);
                dataTable.Columns.Add(col);
            }

            // An empty result, or a SchemaOnly reader, still yields a table with the full column
            // layout and no rows.
            if (dbDataReader.HasRows)
            {
                // One buffer is reused for every row; LoadDataRow copies the values into the
                // table, so overwriting the buffer on the next read does not alter rows already
                // loaded.
                object[] values = new object[dbDataReader.FieldCount];
                // The loop index counts every row read, including skipped ones, so rows before
                // startRecord are read and discarded. Example: startRecord 20, endRecord 30 reads
                // rows 0 to 29 and loads only 20 to 29.
                for (int i = 0; dbDataReader.Read(); i++)
                {

                    if (i >= startRecord)
                    {
                        dbDataReader.GetValues(values);
                        // Passing true accepts the row at once, so loaded rows start as Unchanged
                        // rather than Added.
                        dataTable.LoadDataRow(values, true);
                    }

                    // Stops once the row at index endRecord - 1 has been read, leaving the reader
                    // positioned so a later call on the same reader continues from the next row.
                    if (i + 1 >= endRecord)
                        break;

                }
            }
            return ds;
        }

        #endregion

        #region 根據sql語句創建sqlDataReader對象
        /// <summary>
        /// 根據sql語句創建dataReader並返回指定範圍記錄的DataSet
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public DataSet GetDataReader(string sql, int StartRecord, int endRecord, string srcTable)
        {
            DbDataReader dbDataReader;
            // An endRecord of zero or less asks for no rows, so only the column layout is fetched.
            if (endRecord <= 0)
            {
                dbDataReader = GetDataReaderOnlySchema(sql);

            }
            else
            {
                dbDataReader = GetDataReader(sql);
            }
            DataSet ds = GetDataTableByDataReader(dbDataReader, StartRecord, endRecord, srcTable);
            dbDataReader.Close();

            return ds;
        }

        /// <summary>
        /// 根據sql語句創建sqlDataReader對象
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        private DbDataReader GetDataReader(string sql)
        {
            if (Connection.State != ConnectionState.Open)
            {
                Connection.Open();
            }
            DbCommand cmd = CreateCommand();

            cmd.CommandText = sql;
            return cmd.ExecuteReader();
        }
        /// <summary>
        /// 根據sql語句創建只含架構的sqlDataReader對象
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        private DbDataReader GetDataReaderOnlySchema(string sql)
        {
            if (Connection.State != ConnectionState.Open)
            {
                Connection.Open();
            }
            DbCommand cmd = CreateCommand();


            cmd.CommandText = sql;
            return cmd.ExecuteReader(CommandBehavior.SchemaOnly);
        }



        #endregion

        #region 基於Sql語句、起始位置和檢索總量的序列數據集查詢
        /// <summary>
        /// 基於Sql語句的根據起始位置和檢索總量填充表格數據集
        /// </summary>
        ///  <param name="dataSet">數據集對象</param>
        /// <param name="sql">結構化查詢語句</param>
        /// <param name="startRecord">起始位置</param>
        /// <param name="maxRecords">檢索總量</param>
        /// <param name="srcTable">數據集表格名稱</param>
        /// <returns>返回填充的行數</returns>
        public int Fill(System.Data.DataSet dataSet, string sql, int startRecord, int maxRecords, string srcTable)
        {
            if (Connection.State != ConnectionState.Open)
            {
                Connection.Open();
            }
            DbDataAdapter da = CreateDataAdapter();
            da.SelectCommand = CreateCommand();
            da.SelectCommand.CommandText = sql;

            try
            {

                // The adapter skips startRecord rows and keeps at most maxRecords, so paging
                // happens on the client side after the database returns rows.
                return da.Fill(dataSet, startRecord, maxRecords, srcTable);
            }
            catch (Exception exc)
            {

                throw exc;
            }
            finally
            {
                // The connection is closed after every fill, even if it was already open before
                // the call.
                da.Dispose();
                Connection.Close();
            }
        }

        /// <summary>
        /// 基於Sql語句填充表格數據集
        /// </summary>
        ///  <param name="dataSet">數據集對象</param>
        /// <param name="sql">結構化查詢語句</param>
        /// <param name="srcTable">數據集表格名稱</param>       
        /// <returns>返回填充的行數</returns>
        public int Fill(System.Data.DataSet dataSet, string sql, string srcTable)
        {
            if (Connection.State != ConnectionState.Open)
            {
                Connection.Open();
            }
            DbDataAdapter da = CreateDataAdapter();
            da.SelectCommand = CreateCommand();
            da.SelectCommand.CommandText = sql;
            try
            {
                // With no table name the adapter picks its default table name.
                if (string.IsNullOrEmpty(srcTable))
                {
                    return da.Fill(dataSet);
                }
                else
                {
                    return da.Fill(dataSet, srcTable);
                }
            }
            catch (Exception exc)
            {

                throw exc;
            }
            finally
            {

                da.Dispose();
                Connection.Close();
            }
        }

        /// <summary>
        /// 基於Sql語句填充表格數據集
        /// </summary>
        ///  <param name="dataSet">數據集對象</param>
        /// <param name="sql">結構化查詢語句</param>       
        /// <returns>返回填充的行數</returns>
        public int Fill(System.Data.DataSet dataSet, string sql)
        {
            // An empty table name makes the adapter choose the default name.
            return this.Fill(dataSet, sql, string.Empty);
        }

        /// <summary>
        /// 基於Sql語句的根據起始位置和檢索總量返回表格數據集
        /// </summary>
        /// <param name="sql">結構化查詢語句</param>
        /// <param name="startRecord">起始位置</param>
        /// <param name="maxRecords">檢索總量</param>
        /// <param name="srcTable">數據集表格名稱</param>
        /// <returns></returns>
        public DataSet Query(string sql, int startRecord, int maxRecords, string srcTable)
        {
            DataSet ds = new DataSet();
            this.Fill(ds, sql, startRecord, maxRecords, srcTable);
            return ds;
        }

        /// <summary>
        /// 基於Sql語句的根據起始位置和檢索總量返回表格數據集
        /// </summary>
        /// <param name="sql">結構化查詢語句</param>
        /// <param name="startRecord">起始位置</param>
        /// <param name="maxRecords">檢索總量</param> 
        /// <returns></returns>
        public DataSet Query(string sql, int startRecord, int maxRecords)
        {
            return this.Query(sql, startRecord, maxRecords, "Table1");
        }

        /// <summary>
        /// 基於Sql語句返回表格數據集
        /// </summary>
        /// <param name="sql">結構化查詢語句</param>
        /// <param name="srcTable">數據集表格名稱</param>
        /// <returns></returns>
        public DataSet Query(string sql, string srcTable)
        {
            DataSet ds = new DataSet();
            this.Fill(ds, sql, srcTable);
            return ds;
        }

        /// <summary>
        /// 基於Sql語句返回表格數據集
        /// </summary>
        /// <param name="sql">結構化查詢語句</param>        
        /// <returns></returns>
        public DataSet Query(string sql)
        {
            return this.Query(sql, string.Empty);
        }

        /// <summary>
        /// Execute a command (that returns a resultset) on the current connection using the provided parameters.
        /// </summary>
        /// <param name="commandText">the stored procedure name or SQL command</param>
        /// <param name="cmdType">the CommandType (stored procedure, text, etc.)</param>
        /// <param name="parameters">an array of DbParameters used to execute the command</param>
        /// <returns>A DataSet containing the results</returns>
        public DataSet Query(string commandText, CommandType cmdType, DbParameter[] parameters)
        {
            // Unlike the other Query overloads, this one leaves the connection open afterwards,
            // because PrepareCommand opens it and nothing closes it.
            using (DbDataAdapter da = this.CreateDataAdapter())
            {
                da.SelectCommand = this.CreateCommand();
                PrepareCommand(da.SelectCommand, this.Connection, null, cmdType, commandText, parameters);
                DataSet ds = new DataSet();
                da.Fill(ds);
                // Clearing the parameters detaches them from this command so the caller's
                // parameter objects can be added to another command.
                da.SelectCommand.Parameters.Clear();
                return ds;
            }
        }

        #endregion

        #region 帶有頁碼的數據集查詢

        /// <summary>
        /// 根據指定的SQL、每頁顯示的記錄數量和當前需要獲得記錄的頁數，查詢後返回獲得第當前需要獲得記錄的頁數中的記錄
        /// </summary>
        /// <param name="sql">SQL語句</param>
        /// <param name="pageCount">每頁顯示的記錄數量</param>
        /// <param name="page">當前需要獲得記錄的頁數</param>
        /// <param name="isFinished">如果是最後一頁返回true</param>
        /// <returns></returns>
        public DataSet QueryWithPage(string sql, int pageCount, int page, string srcTable, ref bool isFinished)
        {

            // Zero-based page number converted to a row offset. Example: pageCount 25, page 3
            // skips 75 rows and asks for up to 25.
            int startRecord = pageCount * page;



            DataSet ds = this.Query(sql, startRecord, pageCount, srcTable);
            int count = ds.Tables[0].Rows.Count;

            // A short page marks the end; an exactly full last page gives false until the
            // following empty page is requested.
            isFinished = count < pageCount ? true : false;

            return ds;
        }

        /// <summary>
        /// 根據指定的SQL、每頁顯示的記錄數量和當前需要獲得記錄的頁數，查詢後返回獲得第當前需要獲得記錄的頁數中的記錄
        /// </summary>
        /// <param name="sql">SQL語句</param>
        /// <param name="pageCount">每頁顯示的記錄數量</param>
        /// <param name="page">當前需要獲得記錄的頁數</param>
        /// <param name="isFinished">如果是最後一頁返回true</param>
        /// <returns></returns>
        public DataSet QueryWithPage(string sql, int pageCount, int page, ref bool isFinished)
        {
            return this.QueryWithPage(sql, pageCount, page, "Table1", ref isFinished);
        }
        /// <summary>
        /// 根據指定的SQL、每頁顯示的記錄數量和當前需要獲得記錄的頁數，查詢後返回獲得第當前需要獲得記錄的頁數中的記錄
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="page"></param>
        /// <param name="isFinished"></param>
        /// <returns></returns>
        public DataSet QueryWithPage(string sql, int page, ref bool isFinished)
        {
            // Uses the PageSize property, which no constructor sets, so it is zero unless
            // assigned; a page size of zero gives a start offset of 0 and marks every result as
            // finished.
            return this.QueryWithPage(sql, this.PageSize, page, ref isFinished);
        }


        /// <summary>
        /// 根據起始位置和檢索總量查詢並返回記錄集。
        /// </summary>
        public DataSet QueryByPage(string sql, int startRecord, int maxRecords, string srcTable)
        {
            return this.Query(sql, startRecord, maxRecords, srcTable);
        }


        /// <summary>
        /// 根據指定的SQL和當前需要獲得記錄的頁數，查詢後返回獲得第當前需要獲得記錄的頁數中的記錄
        /// </summary>
        /// <param name="sql">SQL語句</param>
        /// <param name="page">當前需要獲得記錄的頁數</param>
        /// <returns></returns>
        public DataSet QueryWithPage(string sql, int page)
        {
            // The end-of-data flag is computed but thrown away in this overload.
            bool isFinished = false;
            return QueryWithPage(sql, page, ref isFinished);
        }

        #endregion

        #region 獲取頭部Top數據集的查詢
        /// <summary>
        /// 根據指定的SQL和需要獲得記錄的長度，查詢後返回相應個數的記錄
        /// </summary>
        /// <param name="sql">SQL語句</param>
        /// <param name="top">需要獲得記錄的長度</param>
        /// <returns></returns>
        public DataSet QueryWithTop(string sql, int top, string tableName)
        {
            // Reads from the first row with top as the row limit; the query itself is not
            // rewritten.
            return this.Query(sql, 0, top, tableName);
        }

        /// <summary>
        /// 根據指定的SQL和需要獲得記錄的長度，查詢後返回相應個數的記錄
        /// </summary>
        /// <param name="sql">SQL語句</param>
        /// <param name="top">需要獲得記錄的長度</param>
        /// <returns></returns>
        public DataSet QueryWithTop(string sql, int top)
        {
            return this.Query(sql, 0, top);
        }
        #endregion

        #region 基於Architecture的數據庫查詢

        /// <summary>
        /// Retrieves schema information from the data source using the GetSchema method and the specified collection name, which is called GetSchema internally.
        /// </summary>
        /// <param name="collectionName">A string containing Catalogs,Codec,DataSource,DbInfoKeywords,DbInfoLiterals,Table_Info,Tables,
        /// Tables_Info,Tables_Info_By_Domain your own predefined schemas.
        /// Schema names are case insensitive and can include trailing asterisk (*)
        /// wildcard characters. For information about using wildcard characters, see the recipe "Filtering SchemaMetadata".</param>
        /// <param name="restrictionValues">An array of values to restrict the result set. For more information, see the SqlXXXX class in section recipe.</param>
        /// <returns>A collection of DataTable.</returns>
        public DataSet GetSchema(string collectionName, string[] restrictionValues)
        {
            if (Connection.State != ConnectionState.Open)
            {
                Connection.Open();
            }

            DataTable dt = this.Connection.GetSchema(collectionName, restrictionValues);

            DataSet ds = new DataSet();
            ds.Tables.Add(dt);
            return ds;
        }

        /// <summary>
        /// Retrieves schema information from the data source using the GetSchema method and the specified collection name,
        /// which is called GetSchema internally.
        /// </summary>
        /// <param name="collectionName">A string containing Catalogs,Codec,DataSource,DbInfoKeywords,Table_Info,Tables,Tables_Info,
        /// Tables_Info_By_Domain your own predefined schemas.
        /// Schema names are case insensitive and can include trailing asterisk (*)
        /// wildcard characters. For information about using wildcard characters, see the recipe "Filtering SchemaMetadata".</param>
        /// <returns>A collection of DataTable.</returns>
        public DataSet GetSchema(string collectionName)
        {
            if (Connection.State != ConnectionState.Open)
            {
                Connection.Open();
            }

            DataTable dt = this.Connection.GetSchema(collectionName);
            DataSet ds = new DataSet();
            ds.Tables.Add(dt);
            return ds;

        }

        /// <summary>
        /// Retrieves schema information from the data source using the GetSchema method and the specified collection name,
        /// which is called GetSchema internally.
        /// </summary>
        /// <returns>A collection of DataTable.</returns>
        public DataSet GetSchema()
        {
            if (Connection.State != ConnectionState.Open)
            {
                Connection.Open();
            }

            DataTable dt = this.Connection.GetSchema();

            DataSet ds = new DataSet();
            ds.Tables.Add(dt);

            return ds;

        }

        /// <summary>
        /// 根據sql語句返回架構信息
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public DataSet GetSchemaSql(string sql)
        {
            if (Connection.State != ConnectionState.Open)
            {
                Connection.Open();
            }

            IDbCommand cmd = Connection.CreateCommand();
            cmd.CommandText = sql;
            // A SchemaOnly reader returns column metadata without fetching rows.
            IDataReader reader = cmd.ExecuteReader(CommandBehavior.SchemaOnly);
            try
            {
                DataTable dt = reader.GetSchemaTable();

                DataSet ds = new DataSet();
                ds.Tables.Add(dt);

                return ds;
            }
            finally
            {
                cmd.Dispose();
                reader.Dispose();
                // Closes the connection, unlike the other GetSchema overloads, which leave it
                // open.
                Connection.Close();
            }

        }


        /// <summary>
        /// 獲取表的架構
        /// </summary>
        /// <returns></returns>
        public DataSet GetSchemaTable()
        {
            return GetSchema(DbSchemaId.Tables);
        }

        /// <summary>
        /// 獲取列的架構
        /// </summary>
        /// <returns></returns>
        public DataSet GetSchemaColumn()
        {
            return GetSchema(DbSchemaId.Columns);
        }

        /// <summary>
        /// 獲取指定表的列的架構
        /// </summary>
        /// <returns></returns>
        public DataSet GetSchemaColumn(string tableSchema, string tableName)
        {
            // The restriction order is catalog, schema, table; the null catalog matches any
            // catalog.
            return GetSchema(DbSchemaId.Columns, new string[] { null, tableSchema, tableName });
        }

        #endregion

        #endregion

        #region 指定的dbTransaction上執行dml操作

        /// <summary>
        /// 使用指定的現成的dbTransanction，來執行Insert、Update或delete操作
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="dbTransaction"></param>
        /// <returns></returns>
        public int ExecuteNoQuery(string sql, DbTransaction dbTransaction)
        {
            int returnValue = -1;

            if (Connection.State != ConnectionState.Open)
            {
                Connection.Open();
            }

            DbCommand dbCommand = CreateCommand();
            dbCommand.CommandText = sql;
            // The command joins the caller's transaction; the connection is left open so that
            // transaction can go on.
            dbCommand.Transaction = dbTransaction;

            try
            {
                returnValue = dbCommand.ExecuteNonQuery();
            }
            finally
            {
                dbCommand.Dispose();
            }

            return returnValue;
        }
        /// <summary>
        /// 批量導入指定的事務
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="dbTransaction"></param>
        /// <returns></returns>
        public int ExecuteBatch(string sql, DbTransaction dbTransaction)
        {
            // The text is split on every semicolon, including semicolons inside string literals or
            // comments. A trailing semicolon produces an empty last item, which is skipped.
            string[] sqls = sql.Split(';');

            int count = 0;

            foreach (string item in sqls)
            {
                if (item.Trim().Length == 0)
                    continue;
                // All statements share the caller's transaction; the first failure stops the loop
                // and propagates, leaving commit or rollback to the caller.
                count += ExecuteNoQuery(item, dbTransaction);
            }

            return count;
        }
        /// <summary>
        /// 批量導入
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public int ExecuteBatch(string sql)
        {
            // Each piece runs in its own transaction through ExecuteNoQuery, so earlier statements
            // stay committed if a later one fails.
            string[] sqls = sql.Split(';');

            int count = 0;

            foreach (string item in sqls)
            {
                try
                {
                    // A failing statement adds nothing to the count and does not stop the rest;
                    // the returned total covers only the statements that succeeded.
                    count += ExecuteNoQuery(item);
                }
                catch (Exception)
                {

                }
            }

            return count;
        }
        #endregion

        #region 非查詢類語句的執行ExecuteNoQuery

        /// <summary>
        /// 執行會影響資料庫狀態的非查詢類SQL語句，以事務方式執行，如果事務執行成功，則提交整個操作作為整體一次操作
        /// 和執行所受影響的行數。
        /// </summary>
        /// <param name="sql">結構化查詢語句SQL</param>
        /// <returns>返回語句所受影響的行數</returns>
        public int ExecuteNoQuery(string sql)
        {

            int returnValue = -1;

            if (Connection.State != ConnectionState.Open)
            {
                Connection.Open();
            }

            DbCommand dbCommand = CreateCommand();

            dbCommand.CommandText = sql;
            // Each statement runs in its own transaction: it commits only if ExecuteNonQuery
            // succeeds and is rolled back on any exception, which is then rethrown.
            DbTransaction dbTransaction = Connection.BeginTransaction();
            dbCommand.Transaction = dbTransaction;

            try
            {
                returnValue = dbCommand.ExecuteNonQuery();
                dbTransaction.Commit();
            }
            catch (Exception exc)
            {
                dbTransaction.Rollback();
                throw exc;
            }
            finally
            {
                dbCommand.Dispose();
                dbTransaction.Dispose();
                // The connection is closed after every call, even if the caller had opened it.
                Connection.Close();
            }

            return returnValue;

        }

        #region 静态类无连接影响

        /// <summary>
        /// Execute a SqlCommand (that returns no resultset) against the database specified in the connection string 
        /// using the provided parameters.
        /// </summary>
        /// <remarks>
        /// e.g.:  
        ///  int result = ExecuteNoQuery(connString, CommandType.StoredProcedure, "PublishOrders", new SqlParameter("@prodid", 24));
        /// </remarks>
        /// <param name="connectionString">a valid connection string for a SqlConnection</param>
        /// <param name="cmdType">the CommandType (stored procedure, text, etc.)</param>
        /// <param name="cmdText">the stored procedure name or T-SQL command</param>
        /// <param name="commandParameters">an array of SqlParamters used to execute the command</param>
        /// <returns>an int representing the number of rows affected by the command</returns>
        public int ExecuteNoQuery(string connectionString, CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
        {
            // This overload always uses SQL Server types and its own connection built from
            // connectionString, ignoring this object's Connection, TimeOut and providers.
            SqlCommand cmd = new SqlCommand();

            // The using block closes the connection it opened when the command finishes or throws.
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                PrepareCommand(cmd, conn, cmdType, cmdText, commandParameters);
                int val = cmd.ExecuteNonQuery();
                // Parameters are removed so the same SqlParameter objects can be reused on another
                // command.
                cmd.Parameters.Clear();
                return val;
            }
        }

        /// <summary>
        /// Prepare a command for execution
        /// </summary>
        /// <param name="cmd">SqlCommand object</param>
        /// <param name="conn">SqlConnection object</param>
        /// <param name="cmdType">Cmd type e.g. stored procedure or text</param>
        /// <param name="cmdText">Command text, e.g. Select * from Products</param>
        /// <param name="cmdParms">SqlParameters to use in the command</param>
        private static void PrepareCommand(SqlCommand cmd, SqlConnection conn, CommandType cmdType, string cmdText, SqlParameter[] cmdParms)
        {
            // Opened here because ExecuteNonQuery needs an open connection.
            if (conn.State != ConnectionState.Open)
                conn.Open();

            cmd.Connection = conn;
            cmd.CommandText = cmdText;
            cmd.CommandType = cmdType;

            if (cmdParms == null)
                return;

            foreach (SqlParameter parm in cmdParms)
                cmd.Parameters.Add(parm);
        }


        /// <summary>
        /// Prepare the DbCommand object with the mimimun parameter.
        /// </summary>
        /// <param name="command">A DbCommand object.</param>
        /// <param name="conn">A DbConnection object.</param>
        /// <param name="transaction">A DbTransaction object.</param>
        /// <param name="cmdType">A CommandType value.</param>
        /// <param name="commandText">A SQL sentence or a procedure name.</param>
        /// <param name="commandParameters">A DbParamenter array.</param>
        private static void PrepareCommand(DbCommand command, DbConnection conn, DbTransaction transaction, CommandType cmdType, string commandText, DbParameter[] commandParameters)
        {
            if (command == null) throw new ArgumentNullException("command");
            // An empty command text is rejected the same way as a null one.
            if (commandText == null || commandText.Length == 0) throw new ArgumentNullException("commandText");

            if (conn.State != ConnectionState.Open)
                conn.Open();
            command.Connection = conn;

            command.CommandText = commandText;
            if (transaction != null)
            {
                // A committed or rolled-back transaction has its Connection cleared, which is what
                // this check detects.
                if (transaction.Connection == null)
                    throw new ArgumentException("The transaction was rollbacked or commited, please provide an open transaction.", "transaction");
                command.Transaction = transaction;
            }

            command.CommandType = cmdType;

            if (commandParameters != null)
            {
                AttachParameters(command, commandParameters);
            }

            return;
        }

        /// <summary>
        /// Attach the parameters which is passed by the user to the command object.
        /// </summary>
        /// <param name="command">A DbCommand object.</param>
        /// <param name="commandParameters">A DbParameters object.</param>
        private static void AttachParameters(DbCommand command, DbParameter[] commandParameters)
        {
            if (commandParameters != null)
            {
                foreach (DbParameter p in commandParameters)
                {

                    // Null entries in the parameter array are skipped.
                    if (p != null)
                    {
                        // check whether the parameters value is null.
                        if (p.Value == null && (p.Direction == ParameterDirection.InputOutput || p.Direction == ParameterDirection.Input))
                        {
                            p.Value = DBNull.Value;
                        }

                        command.Parameters.Add(p);
                    }
                }
            }
            else
            {
                throw new ArgumentNullException("command");
            }
        }
        #endregion

        #endregion


        #region ExecuteScalar

        /// <summary>
        /// 執行一條查詢並作為一個標量對象返回被查詢的第一行和第一列的結果集
        /// </summary>
        /// <param name="sql">結構化查詢語句，其在數據庫中作為一個標量的對象返回</param>
        public object ExecuteScalar(string sql)
        {
            if (Connection.State != ConnectionState.Open)
            {
                Connection.Open();
            }

            DbCommand dbCommand = CreateCommand();
            dbCommand.CommandText = sql;
            try
            {
                return dbCommand.ExecuteScalar();
            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {
                dbCommand.Dispose();
                // Closed after each scalar query, even if it was open before the call.
                Connection.Close();
            }

        }

        /// <summary>
        /// 執行一條查詢並作為一個標量對象返回被查詢的第一行和第一列的結果集
        /// </summary>
        /// <param name="sql">結構化查詢語句，其在數據庫中作為一個標量的對象返回</param>
        /// <param name="tran">對應連接上的事務</param>
        public object ExecuteScalar(string sql, DbTransaction tran)
        {
            if (Connection.State != ConnectionState.Open)
            {
                Connection.Open();
            }

            DbCommand dbCommand = CreateCommand();
            // The connection stays open while tran is given, so that transaction can go on.
            dbCommand.Transaction = tran;
            dbCommand.CommandText = sql;
            try
            {
                return dbCommand.ExecuteScalar();
            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {
                dbCommand.Dispose();
                if (tran == null)
                    Connection.Close();
            }

        }

        #endregion

        #region 更新數據集


        /// <summary>
        /// 更新數據集
        /// </summary>
        /// <param name="sql">sql語句</param> 
        /// <param name="dataSet">數據集</param>      
        /// <param name="continueUpdateOnError">是否在錯誤時繼續更新操作</param>
        /// <param name="dbTransaction">對應連接上的事務</param>
        /// <returns>受影響的函數</returns>
        public int UpdateDataSet(string sql, System.Data.DataSet dataSet, bool continueUpdateOnError, DbTransaction dbTransaction)
        {
            if (Connection.State != ConnectionState.Open)
            {
                Connection.Open();
            }
            DbDataAdapter da = CreateDataAdapter();

            da.SelectCommand = CreateCommand();
            da.SelectCommand.CommandText = sql;
            da.SelectCommand.Transaction = dbTransaction;
            da.ContinueUpdateOnError = continueUpdateOnError;
            DbCommandBuilder dcb = CreateCommandBuidler();


            // Linking the builder to the adapter lets it read the SELECT's schema to generate the
            // insert, update and delete statements; the SELECT must return a key column for update
            // and delete.
            dcb.DataAdapter = da;



            // OverwriteChanges makes the generated UPDATE and DELETE match rows by primary key
            // only, so the last writer wins over concurrent edits.
            dcb.ConflictOption = ConflictOption.OverwriteChanges;


            // Commands are built only for the kinds of change present, so a dataset with only
            // additions never needs an update or delete command.
            if (dataSet.GetChanges(DataRowState.Added) != null)
            {
                da.InsertCommand = dcb.GetInsertCommand();
                // Every generated command must join the same transaction as the select, or
                // providers that require a transaction on the connection reject it.
                da.InsertCommand.Transaction = dbTransaction;
            }

            if (dataSet.GetChanges(DataRowState.Deleted) != null)
            {
                da.DeleteCommand = dcb.GetDeleteCommand();
                da.DeleteCommand.Transaction = dbTransaction;
            }

            if (dataSet.GetChanges(DataRowState.Modified) != null)
            {
                da.UpdateCommand = dcb.GetUpdateCommand();
                da.UpdateCommand.Transaction = dbTransaction;
            }

            // Only the first table of the dataset is written back.
            return da.Update(dataSet.Tables[0]);

        }

        /// <summary>
        /// 更新數據集
        /// </summary>
        /// <param name="sql">sql語句</param> 
        /// <param name="dataSet">數據集</param>      
        /// <param name="continueUpdateOnError">是否在錯誤時繼續更新操作</param>        
        /// <returns>受影響的函數</returns>
        public int UpdateDataSet(string sql, System.Data.DataSet dataSet, bool continueUpdateOnError)
        {
            int returnValue = -1;
            if (Connection.State != ConnectionState.Open)
            {
                Connection.Open();
            }
            // The whole table update commits or rolls back as one unit; with continueUpdateOnError
            // true, failed rows are marked with errors and the rest still commit.
            DbTransaction dbTransaction = Connection.BeginTransaction();
            try
            {

                returnValue = UpdateDataSet(sql, dataSet, continueUpdateOnError, dbTransaction);
                dbTransaction.Commit();
            }
            catch (Exception exc)
            {
                dbTransaction.Rollback();
                throw exc;
            }
            finally
            {

                // The transaction is not disposed here, only the connection closed.
                Connection.Close();
            }

            return returnValue;

        }

        /// <summary>
        /// 更新數據集
        /// </summary>
        /// <param name="sql">sql語句</param> 
        /// <param name="dataSet">數據集</param>        
        /// <returns>受影響的函數</returns>
        public int UpdateDataSet(string sql, System.Data.DataSet dataSet)
        {
            return this.UpdateDataSet(sql, dataSet, false);
        }


        /// <summary>
        /// 更新數據集
        /// </summary>
        /// <param name="sql">sql語句</param> 
        /// <param name="dataSet">數據集</param>
        /// <param name="tableName">表名</param>
        /// <returns>受影響的函數</returns>
        public int UpdateDataSet(string sql, System.Data.DataSet dataSet, string tableName)
        {
            return this.UpdateDataSet(sql, dataSet, tableName, false);
        }


        /// <summary>
        /// 更新數據集
        /// </summary>
        /// <param name="sql">sql語句</param> 
        /// <param name="dataSet">數據集</param>
        /// <param name="tableName">表名</param>
        /// <param name="continueUpdateOnError">是否在錯誤時繼續更新操作</param>
        /// <returns>受影響的函數</returns>
        public int UpdateDataSet(string sql, System.Data.DataSet dataSet, string tableName, bool continueUpdateOnError)
        {
            int returnValue = -1;
            if (Connection.State != ConnectionState.Open)
            {
                Connection.Open();
            }
            // Same single-transaction rule as the first-table overload: all rows of the named
            // table commit together or not at all.
            DbTransaction dbTransaction = Connection.BeginTransaction();
            try
            {

                returnValue = UpdateDataSet(sql, dataSet, tableName, continueUpdateOnError, dbTransaction);
                dbTransaction.Commit();
            }
            catch (Exception exc)
            {
                dbTransaction.Rollback();
                throw exc;
            }
            finally
            {

                Connection.Close();
            }

            return returnValue;

        }


        /// <summary>
        /// 更新數據集
        /// </summary>
        /// <param name="sql">sql語句</param> 
        /// <param name="dataSet">數據集</param>
        /// <param name="tableName">表名</param>
        /// <returns>受影響的函數</returns>
        public int UpdateDataSet(string sql, System.Data.DataSet dataSet, string tableName, DbTransaction dbTransaction)
        {
            return this.UpdateDataSet(sql, dataSet, tableName, false, dbTransaction);
        }



        /// <summary>
        /// 更新數據集
        /// </summary>
        /// <param name="sql">sql語句</param> 
        /// <param name="dataSet">數據集</param>
        /// <param name="tableName">表名</param>
        /// <param name="continueUpdateOnError">是否在錯誤時繼續更新操作</param>
        /// <returns>受影響的函數</returns>
        public int UpdateDataSet(string sql, System.Data.DataSet dataSet, string tableName, bool continueUpdateOnError, DbTransaction dbTransaction)
        {
            if (Connection.State != ConnectionState.Open)
            {
                Connection.Open();
            }
            DbDataAdapter da = CreateDataAdapter();

            da.SelectCommand = CreateCommand();
            da.SelectCommand.CommandText = sql;
            da.SelectCommand.Transaction = dbTransaction;
            da.ContinueUpdateOnError = continueUpdateOnError;
            DbCommandBuilder dcb = CreateCommandBuidler();
            dcb.DataAdapter = da;
            dcb.ConflictOption = ConflictOption.OverwriteChanges;
            // Change checks look at the whole dataset, not just the named table, so changes in
            // other tables can cause commands to be built unnecessarily.
            if (dataSet.GetChanges(DataRowState.Added) != null)
            {
                da.InsertCommand = dcb.GetInsertCommand();
                da.InsertCommand.Transaction = dbTransaction;
            }

            if (dataSet.GetChanges(DataRowState.Deleted) != null)
            {
                da.DeleteCommand = dcb.GetDeleteCommand();
                da.DeleteCommand.Transaction = dbTransaction;
            }

            if (dataSet.GetChanges(DataRowState.Modified) != null)
            {
                da.UpdateCommand = dcb.GetUpdateCommand();
                da.UpdateCommand.Transaction = dbTransaction;
            }

            // The named table must exist in the dataset, otherwise Tables[tableName] is null.
            return da.Update(dataSet.Tables[tableName]);

        }
        #endregion

        #region 構造方法
        /// <summary>
        /// 初始化DataAccess對象
        /// </summary>
        /// <param name="dbConnection">數據庫訪問對象</param>
        public DataAccess(DbConnection dbConnection)
        {
            this.Connection = dbConnection;
            // int.MaxValue acts as an unlimited command timeout.
            this.TimeOut = int.MaxValue;
            this.missingMappingAction = MissingMappingAction.Passthrough;
            // Add makes fills create any columns the dataset lacks; Passthrough keeps source table
            // and column names when no mapping exists.
            this.missingSchemaAction = MissingSchemaAction.Add;
            this.SchemaType = SchemaType.Mapped;
        }

        /// <summary>
        /// 初始化DataAccess對象
        /// </summary>
        /// <param name="sqliteDbFileName">SQLITE資料文件名稱</param>
        public DataAccess(string sqliteDbFileName, string psw)
        {

            // FailIfMissing stops SQLite from creating an empty database file when the path is
            // wrong; Pooling reuses the native connection between the many open and close calls in
            // this class.
            string connStringFormat = @"Data Source={0};Pooling=true;FailIfMissing=true;";


            string connectionString;
            // The password clause is appended only when a password is given; an unencrypted file
            // opens without one.
            if (string.IsNullOrEmpty(psw))
                connectionString = string.Format(connStringFormat, sqliteDbFileName);
            else connectionString = string.Format(connStringFormat + "password={1}", sqliteDbFileName, psw);

            SQLiteConnection conn = new SQLiteConnection(connectionString);


            this.Connection = conn;
            this.TimeOut = int.MaxValue;
            this.missingMappingAction = MissingMappingAction.Passthrough;
            this.missingSchemaAction = MissingSchemaAction.Add;
            this.SchemaType = SchemaType.Mapped;

        }
        #endregion
    }

    #region IDbSchema members


    #region MICROSOFT ACCESS SCHEMA TABLE

    #region Unsupport
    /// <summary>
    /// Schema collection names passed to DbConnection.GetSchema; availability depends on the
    /// provider.
    /// </summary>
    public sealed class DbSchemaId
    {
        public DbSchemaId() { }

        /// <summary>
        /// This EXCLUSIVE field is not supported by Microsoft Jet in this beta release.
        /// </summary>
        public static readonly string Assertions = "Assertions";
        public static readonly string Catalogs = "Catalogs";
        public static readonly string Character_Sets = "Character_Sets";
        public static readonly string Check_Constraints = "Check_Constraints";
        public static readonly string Check_Constraints_By_Table = "Check_Constraints_By_Table";
        public static readonly string Collations = "Collations";
        public static readonly string Column_Domain_Usage = "Column_Domain_Usage";
        public static readonly string Column_Privileges = "Column_Privileges";
        /// <summary>
        /// Return table columns's name; column's type name; maximum length; base numeric precision; base numeric scale; is null able.
        /// the restrictions is table's catalog, table's schema, table's name, column's name.
        /// Default column is ordered by ordinal position.
        /// </summary>
        public static readonly string Columns = "Columns";
        /// <summary>
        /// cooperates with store the names of columns having specified privileges for tables having specified privileges.
        /// Used Trustee to query It's 
        /// </summary>
        public static readonly string Constraint_Column_Usage = "Constraint_Column_Usage";
        public static readonly string Constraint_Table_Usage = "Constraint_Table_Usage";
        public static readonly string DbInfoKeywords = "DbInfoKeywords";
        public static readonly string DbInfoLiterals = "DbInfoLiterals";
        /// <summary>
        /// store the foreign key column name with privileges.used Trustee to query it's.
        /// </summary>
        public static readonly string Foreign_Keys = "Foreign_Keys";
        /// <summary>
        /// It's store the index info that all tables constraint, the sum is Twelve field.
        /// </summary>
        public static readonly string Indexes = "Indexes";
        /// <summary>
        /// store the key field name with privileges. Used Trustee to query It's.
        /// </summary>
        public static readonly string Key_Column_Usage = "Key_Column_Usage";

        public static readonly string Primary_Keys = "Primary_Keys";
        public static readonly string Procedure_Columns = "Procedure_Columns";
        public static readonly string Procedure_Parameters = "Procedure_Parameters";
        public static readonly string Procedures = "Procedures";
        public static readonly string Provider_Types = "Provider_Types";
        public static readonly string Referential_Constraints = "Referential_Constraints";
        public static readonly string Schemastrings = "Schemastrings";
        public static readonly string Schemata = "Schemata";
        public static readonly string Sql_Languages = "Sql_Languages";
        public static readonly string Statistics = "Statistics";
        public static readonly string Table_Constraints = "Table_Constraints";
        /// <summary>
        /// store the table having privileges. field include; grant option; grantor;grantee;
        /// table catalog;table schema;table name;table type;privilege type;is grantable;
        /// </summary>
        public static readonly string Table_Privileges = "Table_Privileges";
        public static readonly string Table_Statistics = "Table_Statistics";
        /// <summary>
        /// store all tables constraint include table catalog; table schema; table_name; table type;
        /// supports restrictions include catalog; schema; tablename; TABLE_TYPE.
        /// </summary>
        public static readonly string Tables = "Tables";
        public static readonly string Tables_Info = "Tables_Info";
        public static readonly string Translations = "Translations";
        /// <summary>
        /// Store the user ,included the assertions, tables, columns, stored procedure, tables having privileges.
        /// Used Provider to query It's .
        /// </summary>
        public static readonly string Trustee = "Trustee";
        public static readonly string Usage_Privileges = "Usage_Privileges";
        public static readonly string View_Column_Usage = "View_Column_Usage";
        public static readonly string View_Table_Usage = "View_Table_Usage";
        public static readonly string Views = "Views";
    }
    #endregion

    #endregion


    #endregion
}
