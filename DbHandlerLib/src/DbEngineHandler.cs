/*
 * Holds the one process-wide IDbAccess that DbRec uses for every load, save and delete; it must be
 * assigned before records are loaded or saved.
 */
using System.Data.SqlServerCe;
namespace DbHandlerLib
{
    public static class DbEngineHandler
    {
        public static IDbAccess DbAccess { get; set;  }
    }
}
