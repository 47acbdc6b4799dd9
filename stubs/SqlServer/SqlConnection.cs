// Stand-in for SQL Server: a System.Data.SqlClient.SqlConnection that hands every call on to an
// NpgsqlConnection, and commands that rewrite the few T-SQL forms the DAL uses that PostgreSQL lacks.
using System;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Npgsql;

namespace System.Data.SqlClient
{
    /// <summary>
    /// Unlike the real SqlConnection, which talks to SQL Server, every member here forwards to an
    /// NpgsqlConnection, so the connection string is read as a PostgreSQL one.
    /// </summary>
    public class SqlConnection : DbConnection
    {
        private readonly NpgsqlConnection _inner;

        static SqlConnection()
        {
            // The DAL writes DateTime.Now and DateTime.UtcNow into timestamp columns.
            AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
        }

        public SqlConnection(string connectionString)
        {
            _inner = new NpgsqlConnection(connectionString);
        }

        public override string ConnectionString { get => _inner.ConnectionString; set => _inner.ConnectionString = value; }
        public override string Database => _inner.Database;
        public override string DataSource => _inner.DataSource;
        public override string ServerVersion => _inner.ServerVersion;
        public override ConnectionState State => _inner.State;
        public override void ChangeDatabase(string databaseName) => _inner.ChangeDatabase(databaseName);
        public override void Open() => _inner.Open();
        public override void Close() => _inner.Close();
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => _inner.BeginTransaction(isolationLevel);
        protected override DbCommand CreateDbCommand() => new SqlCommand(_inner.CreateCommand(), this);

        protected override void Dispose(bool disposing)
        {
            if (disposing) _inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public class SqlCommand : DbCommand
    {
        private readonly NpgsqlCommand _inner;
        private DbConnection _connection;
        private string _commandText;

        internal SqlCommand(NpgsqlCommand inner, DbConnection connection)
        {
            _inner = inner;
            _connection = connection;
        }

        /// <summary>[name] to name, Delete table where to Delete from table where, convert(int, x) to cast(x as int).</summary>
        private static string Rewrite(string sql)
        {
            // Rewrites the text before it runs, which the real SqlCommand never does. For example,
            // Delete WF_X where Id = 1 becomes Delete from WF_X where Id = 1, [Name] becomes Name,
            // and convert(int, a.b) becomes cast(a.b as int).
            sql = Regex.Replace(sql, @"\[(\w+)\]", "$1");
            sql = Regex.Replace(sql, @"\bdelete\s+(?!from\b)([\w.]+)\s+where\b", "Delete from $1 where", RegexOptions.IgnoreCase);
            return Regex.Replace(sql, @"\bconvert\s*\(\s*int\s*,\s*([^()]+?)\s*\)", "cast($1 as int)", RegexOptions.IgnoreCase);
        }

        public override string CommandText { get => _commandText; set { _commandText = value; _inner.CommandText = Rewrite(value ?? string.Empty); } }
        public override int CommandTimeout { get => _inner.CommandTimeout; set => _inner.CommandTimeout = value; }
        public override CommandType CommandType { get => _inner.CommandType; set => _inner.CommandType = value; }
        public override bool DesignTimeVisible { get => _inner.DesignTimeVisible; set => _inner.DesignTimeVisible = value; }
        public override UpdateRowSource UpdatedRowSource { get => _inner.UpdatedRowSource; set => _inner.UpdatedRowSource = value; }
        protected override DbConnection DbConnection { get => _connection; set => _connection = value; }
        protected override DbParameterCollection DbParameterCollection => _inner.Parameters;
        protected override DbTransaction DbTransaction { get => _inner.Transaction; set => _inner.Transaction = (NpgsqlTransaction)value; }
        public override void Cancel() => _inner.Cancel();
        public override void Prepare() => _inner.Prepare();
        protected override DbParameter CreateDbParameter() => _inner.CreateParameter();
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => _inner.ExecuteReader(behavior);
        public override int ExecuteNonQuery() => _inner.ExecuteNonQuery();
        public override object ExecuteScalar() => _inner.ExecuteScalar();

        protected override void Dispose(bool disposing)
        {
            if (disposing) _inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
