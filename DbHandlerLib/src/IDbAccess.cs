/*
 * Abstracts the database backend that DbRec reaches through DbEngineHandler.DbAccess. CeAccess and
 * SqlServerAccess use direct connections, while ServiceAccess forwards encrypted SQL to a web
 * service and throws NotSupportedException for the connection-, adapter- and builder-based
 * members.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace DbHandlerLib
{
    public interface IDbAccess
    {
        IDbConnection GetConnection();
        IDbCommand GetCommand(IDbConnection connection, string commandText);
        IDbCommand GetCommand();
        IDbCommand GetCommand(string sql);
        void AddCommandParameter<T>(IDbCommand command, string dbParameterName, T parameter);

        DataTable GetDataTable(string sql);
        DataTable GetDataTable(IDbCommand cmd);
        DataTable GetDataTable(IDbCommand cmd, out IDbDataAdapter da);
        IEnumerable<DataRow> GetDataRows(IDbCommand cmd);
        IEnumerable<DataRow> GetDataRows(string sql);

        DbCommandBuilder GetCommandBuilder(IDbDataAdapter dataAdapter);

        int ExecuteCommand(string sql);
        int ExecuteCommand(IDbCommand command);
        int ExecuteCommand(IDbConnection connection, string sql);

        bool UpdateExistingRow(DataTable table);
        bool SaveNewRow(DataTable table);
    }
}
