// Stand-in for System.Data.SqlClient: SQL Server can't be had here, so these classes hand the work on to SQLite
// (System.Data.SQLite). Only the members that DbHandlerLib calls, and those that the base classes force.
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.Text.RegularExpressions;

namespace System.Data.SqlClient
{
    public class SqlConnection : DbConnection
    {
        internal readonly SQLiteConnection mConnection;

        public SqlConnection(string connectionString)
        {
            mConnection = new SQLiteConnection(connectionString);
        }

        public override string ConnectionString
        {
            get { return mConnection.ConnectionString; }
            set { mConnection.ConnectionString = value; }
        }

        public override string Database => mConnection.Database;
        public override string DataSource => mConnection.DataSource;
        public override string ServerVersion => mConnection.ServerVersion;
        public override ConnectionState State => mConnection.State;

        public override void Open() => mConnection.Open();
        public override void Close() => mConnection.Close();
        public override void ChangeDatabase(string databaseName) => mConnection.ChangeDatabase(databaseName);

        /// <summary>
        /// Transactions throw NotSupportedException in this stub, whereas SqlConnection starts a
        /// real one.
        /// </summary>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            throw new NotSupportedException();
        }

        protected override DbCommand CreateDbCommand()
        {
            return new SqlCommand(null, this);
        }
    }

    public class SqlCommand : DbCommand
    {
        private readonly SqlParameterCollection mParameters = new SqlParameterCollection();

        public SqlCommand()
        {
        }

        public SqlCommand(string commandText)
        {
            CommandText = commandText;
        }

        public SqlCommand(string commandText, SqlConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public new SqlConnection Connection { get; set; }
        public new SqlParameterCollection Parameters => mParameters;
        public override string CommandText { get; set; }
        /// <summary>
        /// CommandTimeout defaults to 0 here and is never handed to SQLite; SqlCommand defaults to
        /// 30 seconds and enforces it.
        /// </summary>
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbTransaction DbTransaction { get; set; }
        protected override DbParameterCollection DbParameterCollection => mParameters;

        protected override DbConnection DbConnection
        {
            get { return Connection; }
            set { Connection = (SqlConnection)value; }
        }

        public override int ExecuteNonQuery()
        {
            using (SQLiteCommand command = CreateSQLiteCommand())
            {
                return command.ExecuteNonQuery();
            }
        }

        public override object ExecuteScalar()
        {
            using (SQLiteCommand command = CreateSQLiteCommand())
            {
                return command.ExecuteScalar();
            }
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return CreateSQLiteCommand().ExecuteReader(behavior);
        }

        /// <summary>
        /// Prepare and Cancel do nothing in this stub, unlike SqlCommand, which prepares the
        /// statement on the server or tries to stop a running command.
        /// </summary>
        public override void Prepare()
        {
        }

        public override void Cancel()
        {
        }

        protected override DbParameter CreateDbParameter()
        {
            return new SqlParameter();
        }

        private SQLiteCommand CreateSQLiteCommand()
        {
            // Without a Connection set, this throws NullReferenceException, whereas SqlCommand
            // throws InvalidOperationException when it has no connection.
            var command = new SQLiteCommand(CommandText, Connection.mConnection);
            foreach (SqlParameter parameter in mParameters)
            {
                // SQL Server matches parameter names without regard to case, SQLite binds only the name as written
                Match name = Regex.Match(CommandText, Regex.Escape(parameter.ParameterName) + @"\b", RegexOptions.IgnoreCase);
                command.Parameters.AddWithValue(name.Success ? name.Value : parameter.ParameterName, parameter.Value);
            }
            return command;
        }
    }

    public class SqlParameter : DbParameter
    {
        public override DbType DbType { get; set; }
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;
        public override object Value { get; set; }

        public override void ResetDbType()
        {
        }
    }

    public class SqlParameterCollection : DbParameterCollection
    {
        private readonly List<SqlParameter> mItems = new List<SqlParameter>();

        // SQLite takes the type from the value; the SqlDbType is not needed
        public SqlParameter Add(string parameterName, SqlDbType sqlDbType)
        {
            // The SqlDbType argument is dropped, whereas SqlClient's Add stores it on the new
            // parameter.
            var parameter = new SqlParameter { ParameterName = parameterName };
            mItems.Add(parameter);
            return parameter;
        }

        public SqlParameter AddWithValue(string parameterName, object value)
        {
            var parameter = new SqlParameter { ParameterName = parameterName, Value = value };
            mItems.Add(parameter);
            return parameter;
        }

        public override int Count => mItems.Count;
        public override object SyncRoot => mItems;

        public override int Add(object value)
        {
            mItems.Add((SqlParameter)value);
            return mItems.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (object value in values) Add(value);
        }

        public override void Clear() => mItems.Clear();
        public override bool Contains(object value) => IndexOf(value) >= 0;
        public override bool Contains(string parameterName) => IndexOf(parameterName) >= 0;
        public override void CopyTo(Array array, int index) => ((ICollection)mItems).CopyTo(array, index);
        public override IEnumerator GetEnumerator() => mItems.GetEnumerator();
        public override int IndexOf(object value) => mItems.IndexOf(value as SqlParameter);
        public override int IndexOf(string parameterName) => mItems.FindIndex(p => p.ParameterName == parameterName);
        public override void Insert(int index, object value) => mItems.Insert(index, (SqlParameter)value);
        public override void Remove(object value) => mItems.Remove((SqlParameter)value);
        public override void RemoveAt(int index) => mItems.RemoveAt(index);
        public override void RemoveAt(string parameterName) => RemoveAt(IndexOf(parameterName));
        protected override DbParameter GetParameter(int index) => mItems[index];
        protected override DbParameter GetParameter(string parameterName) => mItems[IndexOf(parameterName)];
        protected override void SetParameter(int index, DbParameter value) => mItems[index] = (SqlParameter)value;
        protected override void SetParameter(string parameterName, DbParameter value) => SetParameter(IndexOf(parameterName), value);
    }

    public class SqlDataAdapter : DbDataAdapter
    {
        public event EventHandler<RowUpdatingEventArgs> RowUpdating;

        public SqlDataAdapter(SqlCommand selectCommand)
        {
            SelectCommand = selectCommand;
        }

        public SqlDataAdapter(string selectCommandText, SqlConnection selectConnection)
            : this(new SqlCommand(selectCommandText, selectConnection))
        {
        }

        protected override void OnRowUpdating(RowUpdatingEventArgs value)
        {
            RowUpdating?.Invoke(this, value);
        }
    }

    public class SqlCommandBuilder : DbCommandBuilder
    {
        public SqlCommandBuilder(SqlDataAdapter adapter)
        {
            DataAdapter = adapter;
        }

        /// <summary>
        /// ApplyParameterInfo does nothing here; SqlCommandBuilder copies the column's SqlDbType,
        /// precision and scale onto the parameters it generates.
        /// </summary>
        protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause)
        {
        }

        protected override string GetParameterName(int parameterOrdinal) => "@p" + parameterOrdinal;
        protected override string GetParameterName(string parameterName) => "@" + parameterName;
        protected override string GetParameterPlaceholder(int parameterOrdinal) => GetParameterName(parameterOrdinal);

        protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
        {
            ((SqlDataAdapter)adapter).RowUpdating += (sender, e) => RowUpdatingHandler(e);
        }
    }
}
