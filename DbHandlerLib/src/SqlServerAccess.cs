/*
 * Implements IDbAccess over SQL Server with SqlClient, in the same way as CeAccess. Each read
 * creates a fresh connection and lets the data adapter open and close it. ExecuteCommand opens a
 * connection only when needed and restores its state afterwards. Single-row inserts and updates go
 * through a SqlCommandBuilder attached to an adapter. Parameters are added with AddWithValue, so
 * their SQL type is inferred from the value instead of being mapped from T.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace DbHandlerLib
{
    public class SqlServerAccess : IDbAccess
    {
        public string ConnectionString { get; }

        public SqlServerAccess(string pConnectionString)
        {
            ConnectionString = pConnectionString;
        }

        public IDbConnection GetConnection()
        {
            return new SqlConnection(ConnectionString);
        }

        public IDbCommand GetCommand(IDbConnection connection, string sql)
        {
            // The cast throws InvalidCastException if the connection is not a SqlConnection.
            SqlConnection sqlconnection = (SqlConnection)connection;
            return new SqlCommand(sql, sqlconnection);
        }

        public IDbCommand GetCommand()
        {
            return new SqlCommand();
        }

        public IDbCommand GetCommand(string sql)
        {
            return new SqlCommand(sql);
        }

        public void AddCommandParameter<T>(IDbCommand command, string dbParameterName, T parameter)
        {
            ((SqlCommand)command).Parameters.AddWithValue(dbParameterName, parameter);
        }

        public DataTable GetDataTable(string sql)
        {
            SqlConnection connection = (SqlConnection) GetConnection();
            SqlCommand cmd = (SqlCommand) GetCommand(connection, sql);
            cmd.Connection = connection;
            SqlDataAdapter da = new SqlDataAdapter(cmd);
            DataTable dt = new DataTable();
            // Fill opens the closed connection and closes it again.
            da.Fill(dt);
            return dt;
        }

        public DataTable GetDataTable(IDbCommand cmd)
        {
            SqlCommand command = (SqlCommand)cmd;
            SqlConnection connection = (SqlConnection) GetConnection();
            cmd.Connection = connection;
            // Delegates to the out overload and discards the adapter; that overload gives the
            // command its own new connection.
            return GetDataTable(command, out IDbDataAdapter da);
        }

        public DataTable GetDataTable(IDbCommand cmd, out IDbDataAdapter da)
        {
            SqlCommand command = (SqlCommand)cmd;
            SqlConnection connection = (SqlConnection)GetConnection();
            cmd.Connection = connection;
            da = new SqlDataAdapter(command);
            DataSet ds = new DataSet();
            da.Fill(ds);
            // A command with no result set leaves the DataSet without tables, and Tables[0] then
            // throws.
            return ds.Tables[0];
        }

        public IEnumerable<DataRow> GetDataRows(IDbCommand cmd)
        {
            return GetDataTable(cmd).Rows.OfType<DataRow>();
        }

        public IEnumerable<DataRow> GetDataRows(string sql)
        {
            return GetDataTable(sql).Rows.OfType<DataRow>();
        }

        public bool SaveNewRow(DataTable table)
        {
            // Anything but exactly one row returns false without touching the database.
            if (table.Rows.Count != 1) return false;
            var tableName = table.TableName;
            // The empty SELECT supplies only the schema, from which the builder derives the
            // INSERT.
            string sql = "Select * from " + tableName + " where 1=0";
            SqlConnection myConnection = (SqlConnection)GetConnection();
            var da = new SqlDataAdapter(sql, myConnection);
            // Constructing the builder registers it with the adapter so that Update can insert the
            // row DbRec.Save added in Added state.
            var builder = new SqlCommandBuilder(da);
            da.Update(table);
            return true;
        }

        public bool UpdateExistingRow(DataTable table)
        {
            if (table.Rows.Count != 1) return false;
            var rec = table.Rows[0];
            // The row needs a column named ID.
            string id = rec["ID"].ToString();
            var tableName = table.TableName;
            var sc = new SqlCommand("Select * from " + tableName + " where ID=@ID");
            sc.Parameters.AddWithValue("@ID", id);
            sc.Connection = (SqlConnection)GetConnection();
            var da = new SqlDataAdapter(sc);
            var builder = new SqlCommandBuilder(da);
            // Reloads the stored row; sc now holds a new connection, which da, built on sc, uses
            // for Update.
            var ds = GetDataTable(sc);
            // Zero or several matches return false with nothing written.
            if (ds.Rows.Count != 1) return false;
            var row = ds.Rows[0];
            // Every column of the reloaded row must also exist in the caller's row, or the indexer
            // throws ArgumentException.
            foreach (DataColumn col in ds.Columns)
            {
                row[col.ColumnName] = rec[col.ColumnName];
            }
            // The builder's UPDATE writes the Modified row back by its key; true means only that
            // no exception was raised.
            da.Update(ds);
            return true;
        }

        public System.Data.Common.DbCommandBuilder GetCommandBuilder(IDbDataAdapter dataAdapter)
        {
            SqlDataAdapter da = (SqlDataAdapter)dataAdapter;
            return new SqlCommandBuilder(da);
        }

        public int ExecuteCommand(IDbConnection connection, string sql)
        {
            IDbCommand command = GetCommand(connection, sql);
            return ExecuteCommand(command);
        }
       
        public int ExecuteCommand(string sql)
        {
            IDbConnection connection = GetConnection();
            IDbCommand command = GetCommand(connection, sql);
            return ExecuteCommand(command);
        }

        public int ExecuteCommand(IDbCommand command)
        {
            // A command without a connection gets a fresh one; a command that already has a
            // connection keeps it.
            IDbConnection connection = command.Connection ?? GetConnection();
            command.Connection = connection;
            // The starting state decides the cleanup: a connection the caller opened stays open,
            // and one opened here is closed even when ExecuteNonQuery throws.
            ConnectionState dbState = connection.State;
            if (dbState != ConnectionState.Open) connection.Open();
            try
            {
                return command.ExecuteNonQuery();
            }
            finally
            {
                if (dbState != ConnectionState.Open) connection.Close();
            }
        }

    }
}
