/*
 * Wraps OLE DB access to the database named by the SybaseConnectionString setting or by
 * constructor arguments. Callers queue named parameters with AddParameter and then run a query.
 * Every execute method binds the queued parameters in insertion order and leaves them in place
 * until ClearParameter. DBExecuteDataTable and DBExecuteScalar always open their own short-lived
 * connection. ExecuteNonQuery joins the shared connection, transaction and command opened by
 * BeginTransaction when one exists. Commit, Rollback and CloseConnection each close that shared
 * connection and clear its fields, so the next ExecuteNonQuery goes back to its own connection.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Text;
using System.Web.Configuration;
using System.Data.OleDb;

namespace eAIWeb.BO
{
    public class SybaseAccess
    {
        /// <summary>
        /// The default connection string is read from web.config when the instance is created; the
        /// constructors that take arguments overwrite it.
        /// </summary>
        private string conn = WebConfigurationManager.ConnectionStrings["SybaseConnectionString"].ConnectionString;
        

        public SybaseAccess()
        {
            ht = new OrderedDictionary();
        }
        public SybaseAccess(string connstring)
        {
            ht = new OrderedDictionary();
            this.conn = connstring;
        }
        public SybaseAccess(string server, string databaseName, string userID, string password)
        {
            ht = new OrderedDictionary();
            // Placeholders map by index, not by argument order: {0} server, {1} databaseName as
            // Initial Catalog, {2} userID, {3} password. For example ("srv", "db", "u", "p") gives
            // Data Source=srv;User ID=u;Password=p;Initial Catalog=db.
            this.conn = string.Format("Provider=ASEOLEDB;Data Source={0};User ID={2};Password={3};Initial Catalog={1}", server, databaseName, userID, password);
        }

        /// <summary>
        /// The finalizer releases the shared connection and transaction if a caller never reached
        /// Commit, Rollback or CloseConnection.
        /// </summary>
        ~SybaseAccess()
        {
            ht = null;
            if (sqlConnection != null)
                sqlConnection.Dispose();
            if (sqlTransaction != null)
                sqlTransaction.Dispose();
        }

        #region 參數
        private OrderedDictionary ht;//OLE DB依位置繫結參數,須保持加入的順序
        public void ClearParameter()
        {
            ht.Clear();
        }
        public void AddParameter(string parm, object value)
        {
            if (ht.Contains(parm))
            {
                ht[parm] = value;
            }
            else
            {
                ht.Add(parm, value);
            }
        }
        #endregion 參數

        #region 執行SQL

        /// <summary>
        /// 執行SQL傳回DataTable
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public DataTable DBExecuteDataTable(string sql)
        {
            try
            {
                DataTable dt = new DataTable();
                // Runs on a fresh connection, not the shared transactional one, so it does not see
                // uncommitted work made through ExecuteNonQuery inside a transaction.
                using (OleDbConnection conn = new OleDbConnection(this.conn))
                using (OleDbCommand cmd = new OleDbCommand(sql, conn))
                {
                    foreach (string parm in ht.Keys)
                        cmd.Parameters.Add(new OleDbParameter(parm, ht[parm]));

                    using (OleDbDataAdapter da = new OleDbDataAdapter(cmd))
                    {
                        // Fill opens and closes the connection itself, which is why no Open call
                        // appears in this method.
                        da.Fill(dt);
                    }
                }
                return dt;
            }
            catch (Exception Ex)
            {
                Log.WriteEntry(Ex.Message);
                throw Ex;
            }
        }
        /// <summary>
        /// 執行Scalar並關閉連線
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public object DBExecuteScalar(string sql)
        {
            try
            {
                using (OleDbConnection conn = new OleDbConnection(this.conn))
                using (OleDbCommand cmd = new OleDbCommand())
                {
                    conn.Open();
                    foreach (string parm in ht.Keys)
                        cmd.Parameters.AddWithValue(parm, ht[parm]);
                    cmd.CommandText = sql;
                    cmd.Connection = conn;

                    // Returns the first column of the first row: null when the query yields no
                    // row, DBNull when that value is null.
                    object returnVal = cmd.ExecuteScalar();

                    conn.Close();
                    return returnVal;
                }
            }
            catch (Exception Ex)
            {
                Log.WriteEntry(Ex.Message);
                throw Ex;
            }
        }
        /// <summary>
        /// 取得Server 時間
        /// </summary>
        /// <returns></returns>
        public DateTime GetServerDateTime()
        {
            try
            {
                // Goes through DBExecuteScalar, so the time is read on a separate connection
                // outside any open transaction; the cast throws if the result is not a DateTime.
                return (DateTime)DBExecuteScalar("select getdate()");
            }
            catch (Exception Ex)
            {
                Log.WriteEntry(Ex.Message);
                throw Ex;
            }
        }
        /// <summary>
        /// 執行SQL，執行完即關閉連線
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public int ExecuteNonQuery(string sql)
        {
            try
            {
                int returnVal = -1;

                // sqlConnection is non-null only between BeginTransaction and the next Commit,
                // Rollback or CloseConnection.
                if (sqlConnection == null)
                {
                    using (OleDbConnection exeConnection = new OleDbConnection(this.conn))
                    using (OleDbCommand exeCmm = new OleDbCommand(sql, exeConnection))
                    {
                        foreach (string parm in ht.Keys)
                            exeCmm.Parameters.AddWithValue(parm, ht[parm]);
                        exeCmm.Connection.Open();
                        returnVal = exeCmm.ExecuteNonQuery();
                    }
                }
                else
                {
                    sqlCommand.CommandText = sql;
                    // The shared command is reused across calls, so its earlier parameters are
                    // dropped before the current ones are bound.
                    sqlCommand.Parameters.Clear();
                    foreach (string parm in ht.Keys)
                        sqlCommand.Parameters.AddWithValue(parm, ht[parm]);
                    returnVal = sqlCommand.ExecuteNonQuery();
                }
                return returnVal;
            }
            catch (Exception Ex)
            {
                // Any failure rolls back and closes an open transaction before logging and
                // rethrowing; with no transaction open there is nothing to roll back.
                Rollback();
                Log.WriteEntry(Ex.Message);
                throw Ex;
            }
        }
        #endregion 執行SQL

        #region Transaction
        private OleDbConnection sqlConnection = null;
        private OleDbTransaction sqlTransaction = null;
        private OleDbCommand sqlCommand = null;
        public OleDbCommand SqlCommand
        {
            get
            {
                if (sqlCommand == null)
                    return null;
                else
                    return sqlCommand;
            }
        }
        /// <summary>
        /// Both this property and SqlTransaction report null once the shared connection is closed,
        /// which Commit and Rollback rely on to skip work on a closed connection.
        /// </summary>
        public OleDbConnection SqlConnection
        {
            get
            {
                if (sqlConnection == null || sqlConnection.State == ConnectionState.Closed)
                    return null;
                else
                    return sqlConnection;
            }
        }
        public OleDbTransaction SqlTransaction
        {
            get
            {
                if (sqlConnection == null || sqlConnection.State == ConnectionState.Closed)
                    return null;
                else
                    return sqlTransaction;
            }
        }
        /// <summary>
        /// Returns an opened connection that the caller owns and must close; this instance does not
        /// track it.
        /// </summary>
        public OleDbConnection GetSqlConnection()
        {
            OleDbConnection conn = new OleDbConnection(this.conn);
            conn.Open();
            return conn;
        }
        /// <summary>
        /// 開始交易
        /// </summary>
        public void BeginTransaction()
        {
            // Any previous shared connection is closed without commit or rollback before the new
            // one starts.
            if (sqlConnection != null)
            {
                sqlConnection.Close();
                sqlConnection = null;
                sqlTransaction = null;
            }

            OleDbConnection myConnection = null;
            try
            {
                myConnection = GetSqlConnection();
                OleDbTransaction myTrans;
                // With read-committed isolation, statements in this transaction see only data that
                // other sessions have committed.
                myTrans = myConnection.BeginTransaction(IsolationLevel.ReadCommitted);

                sqlTransaction = myTrans;
                // Must be assigned before the command is built below, because SqlConnection and
                // SqlTransaction read this field and return null unless it holds an open
                // connection.
                sqlConnection = myConnection;

                sqlCommand = new OleDbCommand();
                sqlCommand.Connection = SqlConnection;
                sqlCommand.Transaction = SqlTransaction;
            }
            catch (Exception Ex)
            {
                if (myConnection != null && myConnection.State != ConnectionState.Closed)
                {
                    myConnection.Close();
                    if (sqlCommand != null)
                        sqlCommand.Dispose();
                }
                Log.WriteEntry(Ex.Message);
                throw Ex;
            }

        }
        /// <summary>
        /// 提交交易
        /// </summary>
        public void Commit()
        {
            try
            {
                // The commit is skipped when the shared connection is absent or already closed;
                // the finally block still clears the fields and disposes the command.
                if (this.SqlTransaction != null)
                    this.SqlTransaction.Commit();
            }
            finally
            {
                if (this.SqlConnection != null)
                    this.SqlConnection.Close();

                sqlConnection = null;
                sqlTransaction = null;

                if (sqlCommand != null)
                    sqlCommand.Dispose();
            }
        }
        /// <summary>
        /// 捨棄交易
        /// </summary>
        public void Rollback()
        {
            // Same teardown as Commit without committing; calling it with no transaction open only
            // clears the fields and disposes any leftover command.
            if (this.SqlTransaction != null)
                this.SqlTransaction.Rollback();

            if (this.SqlConnection != null)
                this.SqlConnection.Close();

            sqlConnection = null;
            sqlTransaction = null;

            if (sqlCommand != null)
                sqlCommand.Dispose();
        }

        #endregion Transaction

        /// <summary>
        /// Ends the shared connection without committing or rolling back.
        /// </summary>
        public void CloseConnection()
        {
            if (this.SqlConnection != null)
                this.SqlConnection.Close();

            sqlConnection = null;
            sqlTransaction = null;

            if (sqlCommand != null)
                sqlCommand.Dispose();
        }

        #region GridView

        /// <summary>
        /// 組分頁SQL
        /// </summary>
        /// <returns></returns>
        public string GridViewPaging(string sql, string key, string sort)
        {
            StringBuilder sqlsb = new StringBuilder();
            // Example: sql "select a, b from t", key "a", sort "DESC" gives "SELECT * FROM (SELECT
            // ROW_NUMBER() OVER(ORDER BY a DESC) AS ROWID ,  a, b from t ) data WHERE data.ROWID
            // >= @StartIndex AND data.ROWID <= @EndIndex ".
            sqlsb.AppendFormat("SELECT * FROM (SELECT  ROW_NUMBER() OVER(ORDER BY {0} {1}) AS ROWID , ", key, sort);
            // Cuts the input just after its first SELECT, found case-insensitively, so the
            // ROW_NUMBER column is prepended to the caller's own select list; the input must
            // contain SELECT.
            sqlsb.Append(sql.Substring(sql.ToUpper().IndexOf("SELECT") + 6));
            // ROWID starts at 1, so StartIndex 11 and EndIndex 20 return the second page of ten
            // rows; the caller must supply both values as parameters.
            sqlsb.Append(" ) data WHERE data.ROWID >= @StartIndex AND data.ROWID <= @EndIndex ");
            return sqlsb.ToString();
        }

        #endregion GridView

        /// <summary>
        /// Returns the trimmed appSettings value, or an empty string when the key is absent.
        /// </summary>
        public static string GetConfigValue(string key)
        {
            string value = "";

            if (WebConfigurationManager.AppSettings[key] != null)
            {
                value = WebConfigurationManager.AppSettings[key].Trim();
            }
            return value;
        }

        /// <summary>
        /// Like GetConfigValue, but passes the trimmed value through Security.Decryptor; an absent
        /// key gives an empty string without decryption.
        /// </summary>
        public static string GetDConfigValue(string key)
        {
            string value = "";
            if (WebConfigurationManager.AppSettings[key] != null)
            {
                value = Security.Decryptor(WebConfigurationManager.AppSettings[key].Trim());
            }
            return value;
        }

        /// <summary>
        /// Returns the DataPerm flag of the license that LicenseInfo.GetLicense yields.
        /// </summary>
        public static bool GetDataPrem()
        {
            return LicenseInfo.GetLicense().DataPerm;
        }
    }
}
