// Stand-in for System.Data.OleDb, which Mono leaves unimplemented ("OleDb is not implemented").
// Only the members that eAIWeb.BO.SybaseAccess calls. Compiled into eAIWeb.dll (a source type wins
// over System.Data's, warning CS0436); each call is handed on to Mono's System.Data.SqlClient, which
// reaches the SQL Server stand-in (stubs/SqlServer) serving the ERP catalog. Parameters bind by
// position, as OLE DB binds them: the n-th one added takes the n-th name that the SQL holds.
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Data.OleDb
{
    /// <summary>
    /// Unlike System.Data.OleDb, this stub's parameter collection Add returns nothing rather than
    /// the added OleDbParameter, and OleDbParameter's name and value are readonly fields rather
    /// than settable properties.
    /// </summary>
    public class OleDbConnection : IDisposable
    {
        internal readonly SqlConnection Inner;

        public OleDbConnection(string connectionString)
        {
            // SqlClient knows no Provider keyword (Provider=ASEOLEDB)
            Inner = new SqlConnection(Regex.Replace(connectionString, @"Provider\s*=[^;]*;?", "", RegexOptions.IgnoreCase));
        }

        public ConnectionState State { get { return Inner.State; } }

        public void Open() { Inner.Open(); }

        public void Close() { Inner.Close(); }

        public void Dispose() { Inner.Dispose(); }

        public OleDbTransaction BeginTransaction(IsolationLevel isolationLevel)
        {
            return new OleDbTransaction(Inner.BeginTransaction(isolationLevel));
        }
    }

    public class OleDbTransaction : IDisposable
    {
        internal readonly SqlTransaction Inner;

        internal OleDbTransaction(SqlTransaction inner) { Inner = inner; }

        public void Commit() { Inner.Commit(); }

        public void Rollback() { Inner.Rollback(); }

        public void Dispose() { Inner.Dispose(); }
    }

    public class OleDbParameter
    {
        public readonly string ParameterName;
        public readonly object Value;

        public OleDbParameter(string name, object value)
        {
            ParameterName = name;
            Value = value;
        }
    }

    public class OleDbParameterCollection
    {
        private readonly SqlParameterCollection inner;

        internal OleDbParameterCollection(SqlParameterCollection inner) { this.inner = inner; }

        public void Add(OleDbParameter parameter) { inner.AddWithValue(parameter.ParameterName, parameter.Value); }

        public void AddWithValue(string name, object value) { inner.AddWithValue(name, value); }

        public void Clear() { inner.Clear(); }
    }

    public class OleDbCommand : IDisposable
    {
        internal readonly SqlCommand Inner = new SqlCommand();
        private OleDbConnection connection;
        private OleDbTransaction transaction;

        public OleDbCommand() { }

        public OleDbCommand(string sql, OleDbConnection connection)
        {
            CommandText = sql;
            Connection = connection;
        }

        public string CommandText
        {
            get { return Inner.CommandText; }
            set { Inner.CommandText = value; }
        }

        public OleDbConnection Connection
        {
            get { return connection; }
            set { connection = value; Inner.Connection = value == null ? null : value.Inner; }
        }

        public OleDbTransaction Transaction
        {
            get { return transaction; }
            set { transaction = value; Inner.Transaction = value == null ? null : value.Inner; }
        }

        public OleDbParameterCollection Parameters { get { return new OleDbParameterCollection(Inner.Parameters); } }

        public object ExecuteScalar() { return Bound().ExecuteScalar(); }

        public int ExecuteNonQuery() { return Bound().ExecuteNonQuery(); }

        internal SqlCommand Bound()
        {
            string[] names = Regex.Matches(Inner.CommandText, @"@\w+").Cast<Match>().Select(m => m.Value).Distinct().ToArray();
            for (int i = 0; i < Inner.Parameters.Count && i < names.Length; i++)
            {
                Inner.Parameters[i].ParameterName = names[i];
            }
            return Inner;
        }

        public void Dispose() { Inner.Dispose(); }
    }

    public class OleDbDataAdapter : IDisposable
    {
        private readonly SqlDataAdapter inner;

        /// <summary>
        /// Parameter names are bound here, once, so parameters added to the command after the
        /// adapter is made keep their own names. System.Data.OleDb's adapter instead uses its
        /// command as it stands when Fill runs.
        /// </summary>
        public OleDbDataAdapter(OleDbCommand command) { inner = new SqlDataAdapter(command.Bound()); }

        public int Fill(DataTable table) { return inner.Fill(table); }

        public void Dispose() { inner.Dispose(); }
    }
}
