/*
 * Runs parameterised SQL Server commands in two modes. AddParameter collects parameters in a
 * Hashtable, and every later command receives all of them until ClearParameter is called, so an
 * instance reused for several statements carries earlier parameters along. Without
 * BeginTransaction, each call opens and closes its own connection. After BeginTransaction,
 * ExecuteNonQuery runs on a shared connection, transaction and command until Commit, Rollback or
 * CloseConnection closes them and clears the fields. Errors are written to Log and rethrown, and
 * static helpers read app settings and the licence flag.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Configuration;
using System.Collections;

namespace eAIWeb.BO
{
    public class DBAccess
    {
        /// <summary>
        /// Maps each parameter name, including the "@" used in the SQL, to its value. A repeated
        /// name replaces the earlier value.
        /// </summary>
        private Hashtable ht;
        /// <summary>
        /// Set only between BeginTransaction and Commit, Rollback or CloseConnection. A non-null
        /// value is what switches ExecuteNonQuery into transaction mode.
        /// </summary>
        private SqlConnection sqlConnection;
        private SqlTransaction sqlTransaction;
        private SqlCommand sqlCommand;

        /// <summary>
        /// The field initialiser runs before every constructor body, so the config entry is read
        /// and decrypted even when a constructor then replaces conn.
        /// </summary>
        private string conn = Security.Decryptor(WebConfigurationManager.ConnectionStrings["EAIWebDBConnectionString"].ConnectionString);

        /// <summary>
        /// 預設連線字串 Web.config EAIWebDBConnectionString
        /// </summary>
        public DBAccess()
        {
            ht = new Hashtable();
        }

        /// <summary>
        /// 自定義連線字串
        /// </summary>
        /// <param name="connstring">自定義連線字串</param>
        public DBAccess(string connstring)
        {
            ht = new Hashtable();
            conn = connstring;
        }

        /// <summary>
        /// 自定義連線字串
        /// </summary>
        /// <param name="server">資料庫站台</param>
        /// <param name="databaseName">資料庫名稱</param>
        /// <param name="userID">帳號</param>
        /// <param name="password">密碼</param>
        public DBAccess(string server, string databaseName, string userID, string password)
        {
            ht = new Hashtable();
            conn = string.Format("Data Source={0};Initial Catalog={1};User Id={2};Password={3};", server, databaseName, userID, password);
        }

        /// <summary>
        /// Runs only when the garbage collector finalizes the object. Callers should end a
        /// transaction themselves with Commit, Rollback or CloseConnection.
        /// </summary>
        ~DBAccess()
        {
            ht = null;

            if (sqlConnection != null)
            {
                sqlConnection.Dispose();
            }

            if (sqlTransaction != null)
            {
                sqlTransaction.Dispose();
            }
        }

        /// <summary>
        /// 清除參數暫存
        /// </summary>
        public void ClearParameter()
        {
            // Needed between unrelated statements on one instance, because every command receives
            // all stored parameters.
            ht.Clear();
        }

        /// <summary>
        /// 增加參數
        /// </summary>
        /// <param name="parm">參數名稱</param>
        /// <param name="value">參數值</param>
        public void AddParameter(string parm, object value)
        {
            // Overwriting keeps one entry per name, so setting the same parameter again, for
            // example in a loop, updates its value. Hashtable.Add would throw on a duplicate key.
            if (ht.Contains(parm))
            {
                ht[parm] = value;
            }
            else
            {
                ht.Add(parm, value);
            }
        }

        /// <summary>
        /// 執行SQL Select類指令
        /// </summary>
        /// <param name="sql">SQL指令</param>
        /// <returns>結果集</returns>
        public DataTable DBExecuteDataTable(string sql)
        {
            // Always uses a fresh connection, even while a transaction is open on this instance,
            // so the query runs outside that transaction.
            try
            {
                DataTable tb = new DataTable();

                using (SqlConnection Conn = new SqlConnection(conn))
                {
                    using (SqlCommand Cmd = new SqlCommand(sql, Conn))
                    {

                        foreach (string s in ht.Keys)
                        {
                            Cmd.Parameters.AddWithValue(s, ht[s]);
                        }
                        
                        using (SqlDataAdapter Da = new SqlDataAdapter(Cmd))
                        {
                            // Fill opens the closed connection itself and closes it afterwards, so
                            // no explicit Open is needed.
                            Da.Fill(tb);
                        }
                    }
                }

                return tb;
            }
            catch (Exception ex)
            {
                Log.WriteEntry(ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// 執行SQL Select類指令
        /// </summary>
        /// <param name="sql">SQL指令</param>
        /// <returns>結果第一筆第一欄位</returns>
        public object DBExecuteScalar(string sql)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(this.conn))
                {
                    conn.Open();

                    using (SqlCommand cmd = new SqlCommand())
                    {
                        foreach (string key in ht.Keys)
                        {
                            cmd.Parameters.AddWithValue(key, ht[key]);
                        }

                        cmd.CommandText = sql;
                        cmd.Connection = conn;

                        // ExecuteScalar returns the first column of the first row. It returns null
                        // when there are no rows and DBNull when that value is NULL.
                        object temp = cmd.ExecuteScalar();

                        conn.Close();

                        return temp;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.WriteEntry(ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// 執行SQL Select類指令
        /// </summary>
        /// <returns>DateTime</returns>
        public DateTime GetServerDateTime()
        {
            try
            {
                // Reads the database server's clock, which can differ from the web server's
                // DateTime.Now. The licence checks compare both clocks.
                return (DateTime)DBExecuteScalar("select getdate()");
            }
            catch (Exception ex)
            {
                Log.WriteEntry(ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// 執行SQL Update/Insert/Delete類指令
        /// </summary>
        /// <param name="sql">SQL指令</param>
        /// <returns>Update/Insert/Delete影響的資料筆數</returns>
        public int ExecuteNonQuery(string sql)
        {
            try
            {
                int effectLine = -1;

                // Transaction mode is detected only by the sqlConnection field, which
                // BeginTransaction sets and Commit, Rollback and CloseConnection clear.
                if (sqlConnection == null)
                {
                    using (SqlConnection Conn = new SqlConnection(conn))
                    {
                        using (SqlCommand Cmd = new SqlCommand(sql, Conn))
                        {
                            foreach (string s in ht.Keys)
                            {
                                Cmd.Parameters.AddWithValue(s, ht[s]);
                            }

                            Cmd.Connection.Open();
                            
                            effectLine = Cmd.ExecuteNonQuery();
                        }
                    }
                }
                else
                {
                    //使用begintransaction 方式
                    SqlCommand.CommandText = sql;
                    // Clears the previous statement's parameters from the shared command before
                    // the current Hashtable contents are added again.
                    sqlCommand.Parameters.Clear();

                    foreach (string s in ht.Keys)
                    {
                        sqlCommand.Parameters.AddWithValue(s, ht[s]);
                    }

                    // Runs inside the transaction started by BeginTransaction, so the change stays
                    // uncommitted until Commit.
                    effectLine = SqlCommand.ExecuteNonQuery();
                }

                return effectLine;
            }
            catch (Exception ex)
            {
                // Any failure rolls back an open transaction and closes its connection, undoing
                // every earlier statement in it. A later Commit then finds nothing to commit.
                // Outside a transaction, Rollback only clears fields.
                Rollback();//關閉連線

                Log.WriteEntry(ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// 執行資料庫交易時的SqlCommand
        /// </summary>
        public SqlCommand SqlCommand
        {
            get
            {
                if (this.sqlCommand == null)
                {
                    return null;
                }

                return this.sqlCommand;
            }
        }
        /// <summary>
        /// 執行資料庫交易時的 SqlConnection
        /// </summary>
        public SqlConnection SqlConnection
        {
            get
            {
                // Returns null once the connection is closed. Commit, Rollback and CloseConnection
                // rely on this to skip closing twice.
                if (this.sqlConnection == null || this.sqlConnection.State == ConnectionState.Closed)
                {
                    return null;
                }

                return this.sqlConnection;
            }
        }
        /// <summary>
        /// 執行資料庫交易時的 SqlTransaction
        /// </summary>
        public SqlTransaction SqlTransaction
        {
            get
            {
                // Depends on the connection state, not on the transaction field, so this returns
                // null as soon as the connection closes.
                if (this.sqlConnection == null || this.sqlConnection.State == ConnectionState.Closed)
                {
                    return null;
                }

                return this.sqlTransaction;
            }
        }

        /// <summary>
        /// The caller owns the returned open connection and must close it. This instance does not
        /// track it.
        /// </summary>
        public SqlConnection GetSqlConnection()
        {
            SqlConnection conn = new SqlConnection(this.conn);

            conn.Open();

            return conn;
        }

        /// <summary>
        /// 開始資料庫交易
        /// </summary>
        public void BeginTransaction()
        {

            //如目前資料庫連線中，則先關閉連線
            if (this.sqlConnection != null)
            {
                // Closing the earlier connection abandons any transaction still pending on it, and
                // SqlConnection.Close rolls that transaction back.
                this.sqlConnection.Close();
                this.sqlConnection = null;
                this.sqlTransaction = null;
            }

            SqlConnection tempConn = null;

            try
            {
                tempConn = this.GetSqlConnection();

                //啟動資料庫連線交易
                SqlTransaction tempTran = tempConn.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);

                // The fields are assigned only after the transaction has started, so a failure
                // before this point leaves them unset.
                this.sqlTransaction = tempTran;
                this.sqlConnection = tempConn;

                //建立資料庫連線Command
                this.sqlCommand = new SqlCommand();
                // Goes through the properties, which return the connection and transaction just
                // opened because the connection is now open.
                this.sqlCommand.Connection = this.SqlConnection;
                this.sqlCommand.Transaction = this.SqlTransaction;

            }
            catch (Exception ex)
            {
                // When opening or starting the transaction fails after the connection opened, the
                // connection is closed so it is not left open.
                if (tempConn != null && tempConn.State != ConnectionState.Closed)
                {
                    //當交易建立失敗，且此次交易連線是正常時，進行關閉連線、釋放此次交易所使用的資料庫連線
                    tempConn.Close();
                    if (this.sqlCommand != null)
                    {
                        this.sqlCommand.Dispose();
                    }
                }

                Log.WriteEntry(ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// 確認交易事件
        /// </summary>
        public void Commit()
        {
            try
            {
                // The property returns null once the connection is closed, so Commit after
                // Rollback or after a failed ExecuteNonQuery does nothing here.
                if (this.SqlTransaction != null)
                {
                    this.SqlTransaction.Commit();
                }
            }
            finally
            {
                // Runs in finally, so the connection is closed and the fields cleared even when
                // Commit throws. The instance is then ready for a new BeginTransaction.
                if (this.SqlConnection != null)
                {
                    this.SqlConnection.Close();
                }

                sqlConnection = null;
                sqlTransaction = null;

                if (this.sqlCommand != null)
                {
                    this.sqlCommand.Dispose();
                }
            }
        }

        /// <summary>
        /// 取消交易事件
        /// </summary>
        public void Rollback()
        {
            // Skips the rollback when no transaction is open, which lets ExecuteNonQuery call
            // Rollback on every failure in either mode.
            if (this.SqlTransaction != null)
            {
                this.SqlTransaction.Rollback();
            }

            if (this.SqlConnection != null)
            {
                this.SqlConnection.Close();
            }

            sqlConnection = null;
            sqlTransaction = null;

            if (this.sqlCommand != null)
            {
                this.sqlCommand.Dispose();
            }
        }

        /// <summary>
        /// 關閉連線
        /// </summary>
        public void CloseConnection()
        {
            // Ends transaction mode without committing. Closing the connection rolls back any
            // pending work.
            if (this.SqlConnection != null)
            {
                this.SqlConnection.Close();
            }

            sqlConnection = null;
            sqlTransaction = null;
            
            if (this.sqlCommand != null)
            {
                this.sqlCommand.Dispose();
            }
        }

        #region  gridview paging 功能 SQL 語法加工

        public string GridViewPaging(string sql, string key, string sort)
        {
            System.Text.StringBuilder strSQLPaging = new System.Text.StringBuilder();
            strSQLPaging.AppendFormat("SELECT * FROM (SELECT  ROW_NUMBER() OVER(ORDER BY {0} {1}) AS ROWID , ", key, sort);
            // Cuts at the first "SELECT" found anywhere in the text, ignoring case, and keeps
            // everything after its six letters.
            strSQLPaging.Append(sql.Substring(sql.ToUpper().IndexOf("SELECT") + 6)).Append(" ) data ");
            strSQLPaging.Append("WHERE data.ROWID >= @StartIndex ");
            strSQLPaging.Append("AND data.ROWID <= @EndIndex ");

            return strSQLPaging.ToString();
        }
                
        #endregion

        /// <summary>
        /// 取得 appSetting 自定義參數值
        /// </summary>
        /// <param name="key">參數設定檔名稱</param>
        /// <returns>参数值</returns>
        public static string GetConfigValue(string key)
        {
            string configValue = "";

            // A missing key gives an empty string, and a present value is trimmed.
            if (WebConfigurationManager.AppSettings[key] != null)
            {
                configValue = WebConfigurationManager.AppSettings[key].ToString().Trim();
            }
            return configValue;
        }

        /// <summary>
        /// 取得 appSetting 自定義參數值 並視需要進行解碼
        /// </summary>
        /// <param name="key">參數設定檔名稱</param>
        /// <returns>参数值</returns>
        public static string GetDConfigValue(string key)
        {
            string configValue = "";

            if (WebConfigurationManager.AppSettings[key] != null)
            {
                // The value is trimmed before decrypting, and every value read through this method
                // is passed to the decryptor.
                configValue = Security.Decryptor(WebConfigurationManager.AppSettings[key].ToString().Trim());
            }

            return configValue;
        }

        /// <summary>
        /// 取得是否有資料權限功能
        /// </summary>
        /// <returns>true/false</returns>
        public static bool GetDataPrem()
        {
            // Dereferences the result directly, so this throws when GetLicense returns null
            // because License.xml is missing or its key matches nothing.
            LicenseInfo.License license =   LicenseInfo.GetLicense();
            return license.DataPerm;
        }
    }
}
