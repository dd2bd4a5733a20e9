/*
 * Base for records keyed by a GUID string in an Id column. The parameterless constructor, through
 * DbRec's, fills Id with a new GUID, while the other two load an existing row by id or from a
 * DataRow. DbRec looks up DbTable without inheritance, so only a subclass that declares its own
 * DbTable attribute can be constructed.
 */
using DbHandlerLib.DataTypes;
using System.Data;

namespace DbHandlerLib
{
    public class DbRecGuidId : DbRec
    {
        [DbField(AutoGUID = true)]
        public DbString Id { get; set; }

        public DbRecGuidId(string id) : base(id)
        {
        }

        public DbRecGuidId(DataRow row)
            : base(row)
        {
        }

        public DbRecGuidId()
        {
        }

    }
}
