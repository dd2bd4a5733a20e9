/*
 * Maps a class to a database table by reflection. The subclass's DbTable attribute names the
 * table, and each property marked DbField holds an IDbField carrying one column value. Every
 * constructor first runs Init, which creates these field objects; loading then copies a DataRow
 * into them. Save reads the row by ID and either inserts or updates it. All database work goes
 * through DbEngineHandler.DbAccess, so it must be set beforehand. The key is the property named ID
 * in any letter case, and its value must be a string.
 */
using DbHandlerLib.DataTypes;
using System;
using System.Data;
using System.Reflection;

namespace DbHandlerLib
{
    public class DbRec
    {
        /// <summary>
        /// True for new records and for records built from a DataRow; false only when loading by id
        /// matched zero or several rows.
        /// </summary>
        public bool RecordFound { get; private set; }
        private string _tableName = "";

        public DbRec()
        {
            // Default-Constructor als creation-record
            Init(true);
            RecordFound = true;
        }

        public DbRec(string id)
        {
            // Init must run before the query because it supplies _tableName and the empty field
            // objects that TransferRowToClass fills.
            Init(false);

            string sql = "SELECT * FROM [" + _tableName + "] WHERE ID = @ID";
            IDbCommand cmd = DbEngineHandler.DbAccess.GetCommand(sql);
            DbEngineHandler.DbAccess.AddCommandParameter(cmd, "@Id", id);
            DataTable dt = DbEngineHandler.DbAccess.GetDataTable(cmd);
            if (dt.Rows.Count != 1)
            {
                // record not found or not distinct
                RecordFound = false;
                // On a miss the fields keep the empty objects from Init, so their values read as
                // null.
                return;
            }
            RecordFound = true;
            DataRow row = dt.Rows[0];
            TransferRowToClass(row);
        }

        public DbRec(DataRow row)
        {
            // The row needs a column for every DbField property, or TransferRowToClass throws.
            Init(false);
            RecordFound = true;
            TransferRowToClass(row);
        }

        public bool Save()
        {
            DataRow row = null;
            // Check if row is unique
            string s = "Select * from [" + _tableName + "] where ID = @ID";
            var db = DbEngineHandler.DbAccess;
            IDbCommand cmd = db.GetCommand(s);
            // For a new record with AutoGUID, this is the GUID set in Init, so the first Save
            // finds no row and inserts.
            db.AddCommandParameter(cmd, "@Id", GetID());
            DataTable table = db.GetDataTable(cmd);
            // Both write paths rely on TableName: the SQL backends build their SELECT from it, and
            // ServiceAccess needs it to serialize the table.
            table.TableName = _tableName;
            // A duplicated ID refuses the save rather than picking one row.
            if (table.Rows.Count > 1) return false;
            if (table.Rows.Count == 0)
            {
                // create-row
                row = table.NewRow();
                // Rows.Add gives the row Added state, which is what makes SaveNewRow's adapter
                // issue an INSERT.
                table.Rows.Add(row);
                TransferClassToRow(row);
                return db.SaveNewRow(table);
            }
            else
            {
                row = table.Rows[0];
                // The loaded row is overwritten with the class values, and UpdateExistingRow then
                // writes them over the stored row with the same ID.
                TransferClassToRow(row);
                return db.UpdateExistingRow(table);
            }
        }

        /// <summary>
        /// Deletes by the id argument, not by this record's ID. Returns true only when exactly one
        /// row was affected, so several matching rows are deleted but the method still reports
        /// false.
        /// </summary>
        public bool Delete(string id)
        {
            string s = "Delete from [" + _tableName + "] where ID = @ID";
            var db = DbEngineHandler.DbAccess;
            IDbCommand cmd = db.GetCommand(s);
            db.AddCommandParameter(cmd, "@Id", id);
            return db.ExecuteCommand(cmd) == 1;
        }

        public void TransferClassToRow(DataRow row)
        {
            foreach (PropertyInfo info in this.GetType().GetProperties())
            {
                DbFieldAttribute attr = Attribute.GetCustomAttribute(info, typeof(DbFieldAttribute)) as DbFieldAttribute;
                if (attr != null)
                {
                    // The property must hold an IDbField; a null property value throws
                    // NullReferenceException.
                    object varObj = (info.GetValue(this, null) as IDbField).GetValue();
                    string key = (attr.DBFieldName == "") ? info.Name : attr.DBFieldName;
                    // Null becomes DBNull so the column is written as NULL; a column missing from
                    // the row throws ArgumentException.
                    row[key] = varObj ?? DBNull.Value;
                }
            }
        }

        private void Init(bool isEmpty)
        {
            _tableName = GetAttribTableName();
            Type myType = this.GetType();
            if (_tableName.Length > 0)
            {
                foreach (PropertyInfo info in myType.GetProperties())
                {
                    DbFieldAttribute attr = Attribute.GetCustomAttribute(info, typeof(DbFieldAttribute)) as DbFieldAttribute;
                    if (attr != null)
                    {
                        // Each marked property gets a new instance of its declared type, which
                        // needs a public parameterless constructor; this replaces whatever the
                        // property held.
                        var v = Activator.CreateInstance(info.PropertyType) as IDbField;
                        info.SetValue(this, v, null);
                        // The GUID is set only for records made by the parameterless constructor,
                        // so loaded records keep their stored ID.
                        if (isEmpty && attr.AutoGUID && (info.PropertyType == typeof(DbString)))
                        {
                            v.SetValue(Guid.NewGuid().ToString());
                        }
                    }
                }
            }
            else
            {
                // A class without a DbTable attribute, or with an empty table name, cannot be
                // constructed.
                throw new SystemException("Table-Attribute not defined");
            }
        }

        public void TransferRowToClass(DataRow row)
        {
            foreach (PropertyInfo info in GetType().GetProperties())
            {
                DbFieldAttribute attr = Attribute.GetCustomAttribute(info, typeof(DbFieldAttribute)) as DbFieldAttribute;
                if (attr != null)
                {
                    IDbField v = info.GetValue(this, null) as IDbField;
                    string key = (attr.DBFieldName == "") ? info.Name : attr.DBFieldName;
                    // DBNull is turned into null first because the fields' nullable casts cannot
                    // unbox DBNull. Otherwise the value must have exactly the field's type; an
                    // Int32 value passed to DbShort throws InvalidCastException.
                    v.SetValue((row[key] == DBNull.Value) ? null : row[key]);
                }
            }
        }

        private string GetAttribTableName()
        {
            // With inherit set to false, the attribute must be on the concrete class; one on a
            // base class is not found.
            object[] allTableAttribs = this.GetType().GetCustomAttributes(typeof(DbTableAttribute), false);
            if (allTableAttribs.Length == 0) return "";
            else return ((DbTableAttribute)allTableAttribs[0]).TableName;
        }

        private string GetID()
        {
            foreach (PropertyInfo info in GetType().GetProperties())
            {
                // ToUpper makes the match case-insensitive, so DbRecGuidId's Id property counts.
                if (info.Name.ToUpper() == "ID")
                {
                    // The cast throws if the ID field holds a non-string value; a null value
                    // passes through as null.
                    return (string)(info.GetValue(this, null) as IDbField).GetValue();
                }
            }
            // Without an ID property, the lookup uses an empty string.
            return "";
        }
    }
}
