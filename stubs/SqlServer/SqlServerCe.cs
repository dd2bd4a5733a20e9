// Stand-in for System.Data.SqlServerCe: SQL Server Compact can't be had here, so these classes are the
// SqlClient stand-ins under their own names, handed on to SQLite with a file as the database.
using System.Data.SqlClient;

namespace System.Data.SqlServerCe
{
    public class SqlCeConnection : SqlConnection
    {
        public SqlCeConnection(string connectionString) : base(connectionString)
        {
        }
    }

    public class SqlCeCommand : SqlCommand
    {
        public SqlCeCommand()
        {
        }

        public SqlCeCommand(string commandText) : base(commandText)
        {
        }

        public SqlCeCommand(string commandText, SqlCeConnection connection) : base(commandText, connection)
        {
        }
    }

    public class SqlCeDataAdapter : SqlDataAdapter
    {
        public SqlCeDataAdapter(SqlCeCommand selectCommand) : base(selectCommand)
        {
        }

        public SqlCeDataAdapter(string selectCommandText, SqlCeConnection selectConnection) : base(selectCommandText, selectConnection)
        {
        }
    }

    public class SqlCeCommandBuilder : SqlCommandBuilder
    {
        public SqlCeCommandBuilder(SqlCeDataAdapter adapter) : base(adapter)
        {
        }
    }
}
