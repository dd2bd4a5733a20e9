/*
 * Implements IDbAccess over SQL Server Compact. Each read builds a fresh SqlCeConnection from the
 * stored connection string and fills a DataTable through a SqlCeDataAdapter, which opens and
 * closes that connection itself. ExecuteCommand opens a connection only when the command's
 * connection is closed, and restores that state afterwards. SaveNewRow and UpdateExistingRow let a
 * SqlCeCommandBuilder derive INSERT and UPDATE statements from a SELECT on the table named by
 * DataTable.TableName, so callers must set that name and pass exactly one row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Linq;

namespace DbHandlerLib
{
    public class CeAccess : IDbAccess
    {
        public string ConnectionString { get; }

        public CeAccess(string pConnectionString)
        {
            ConnectionString = pConnectionString;
        }


        public IDbConnection GetConnection()
        {
            return new SqlCeConnection(ConnectionString);
        }

        public IDbCommand GetCommand(IDbConnection connection, string sql)
        {
            // The cast throws InvalidCastException if the connection is not a SqlCeConnection.
            SqlCeConnection sqlconnection = (SqlCeConnection)connection;
            return new SqlCeCommand(sql, sqlconnection);
        }

        public IDbCommand GetCommand()
        {
            return new SqlCeCommand();
        }

        public IDbCommand GetCommand(string sql)
        {
            return new SqlCeCommand(sql);
        }

        public void AddCommandParameter<T>(IDbCommand command, string dbParameterName, T parameter)
        {
            SqlCeCommand cmd = (SqlCeCommand)command;
            // The type comes from the compile-time T, not from the value. A string argument gives
            // NVarChar, and a T with no mapping makes GetDbType throw before any parameter is
            // added.
            SqlDbType type = GetDbType(typeof(T));
            // A null argument becomes DBNull.Value, so the parameter sends SQL NULL.
            cmd.Parameters.Add(dbParameterName, type).Value = (object)parameter ?? DBNull.Value;
        }

        /// <summary>
        /// Both int and int? map to Int. Double maps only in its nullable form and DateTime only in
        /// its non-nullable form, so a plain double or a DateTime? falls through to the
        /// ArgumentException.
        /// </summary>
        private SqlDbType GetDbType(Type type)
        {
            if (type == typeof(string)) return SqlDbType.NVarChar;
            if (type == typeof(int?)) return SqlDbType.Int;
            if (type == typeof(int)) return SqlDbType.Int;
            if (type == typeof(double?)) return SqlDbType.Float;
            if (type == typeof(DateTime)) return SqlDbType.DateTime;
            if (type == typeof(bool)) return SqlDbType.Bit;
            if (type == typeof(byte)) return SqlDbType.TinyInt;
            throw new ArgumentException("Unbekannter Datentyp");
        }

        public DataTable GetDataTable(string sql)
        {
            SqlCeConnection connection = (SqlCeConnection)GetConnection();
            SqlCeCommand cmd = (SqlCeCommand)GetCommand(connection, sql);
            cmd.Connection = connection;
            SqlCeDataAdapter da = new SqlCeDataAdapter(cmd);
            DataTable dt = new DataTable();
            // Fill opens the closed connection and closes it again, so no explicit Open is needed.
            da.Fill(dt);
            return dt;
        }

        /// <summary>
        /// Delegates to the out overload and discards the adapter; that overload gives the command
        /// its own new connection.
        /// </summary>
        public DataTable GetDataTable(IDbCommand cmd)
        {
            SqlCeCommand command = (SqlCeCommand)cmd;
            SqlCeConnection connection = (SqlCeConnection)GetConnection();
            cmd.Connection = connection;
            return GetDataTable(command, out IDbDataAdapter da);
        }

        /// <summary>
        /// Fills a DataSet and returns its first table. A command that yields no result set leaves
        /// the DataSet without tables, and Tables[0] then throws. The adapter is handed back so a
        /// caller can pair it with GetCommandBuilder.
        /// </summary>
        public DataTable GetDataTable(IDbCommand cmd, out IDbDataAdapter da)
        {
            SqlCeCommand command = (SqlCeCommand)cmd;
            SqlCeConnection connection = (SqlCeConnection)GetConnection();
            cmd.Connection = connection;
            da = new SqlCeDataAdapter(command);
            DataSet ds = new DataSet();
            da.Fill(ds);
            return ds.Tables[0];
        }

        public IEnumerable<DataRow> GetDataRows(IDbCommand cmd)
        {
            // The table is fully loaded first; OfType only turns its rows into a typed sequence.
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
            // WHERE 1=0 returns no rows but gives the adapter the table's schema, from which the
            // builder generates the INSERT.
            string sql = "Select * from " + tableName + " where 1=0";
            SqlCeConnection myConnection = (SqlCeConnection)GetConnection();
            var da = new SqlCeDataAdapter(sql, myConnection);
            // Constructing the builder registers it with the adapter; without that, Update has no
            // INSERT command for the Added row.
            var builder = new SqlCeCommandBuilder(da);
            // Returns true whenever Update does not throw.
            da.Update(table);
            return true;
        }

        public bool UpdateExistingRow(DataTable table)
        {
            if (table.Rows.Count != 1) return false;
            var rec = table.Rows[0];
            // The row must have a column named ID; its value is passed as text.
            string id = rec["ID"].ToString();
            var tableName = table.TableName;
            var sc = new SqlCeCommand("Select * from " + tableName + " where ID=@ID");
            sc.Parameters.AddWithValue("@ID", id);
            sc.Connection = (SqlCeConnection)GetConnection();
            var da = new SqlCeDataAdapter(sc);
            var builder = new SqlCeCommandBuilder(da);
            // Reloads the stored row. GetDataTable assigns sc a new connection, and da, which uses
            // sc as its SelectCommand, then uses that connection for Update.
            var ds = GetDataTable(sc);
            // Zero or several matches return false with nothing written.
            if (ds.Rows.Count != 1) return false;
            var row = ds.Rows[0];
            // Copying every column marks the reloaded row Modified. Each column must also exist in
            // the caller's row: if the database row has Created but the caller's row lacks it, the
            // indexer throws.
            foreach (DataColumn col in ds.Columns)
            {
                row[col.ColumnName] = rec[col.ColumnName];
            }
            // The builder derives the UPDATE from the SELECT above, so the row is written back by
            // its key.
            da.Update(ds);
            return true;
        }

        public System.Data.Common.DbCommandBuilder GetCommandBuilder(IDbDataAdapter dataAdapter)
        {
            SqlCeDataAdapter da = (SqlCeDataAdapter)dataAdapter;
            return new SqlCeCommandBuilder(da);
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
            // Remembering the starting state keeps a caller-opened connection open, while a
            // connection opened here is closed again even if ExecuteNonQuery throws.
            ConnectionState dbState = connection.State;
            if (dbState != ConnectionState.Open) connection.Open();
            try
            {
                // Returns the number of affected rows.
                return command.ExecuteNonQuery();
            }
            finally
            {
                if (dbState != ConnectionState.Open) connection.Close();
            }
        }

    }
}
