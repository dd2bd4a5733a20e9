/*
 * Marks a DbRec property as mapped to a column. DbRec uses DBFieldName as the column name, or the
 * property name when DBFieldName is empty. AutoGUID makes a newly created record fill a DbString
 * field with a fresh GUID.
 */
using System;

namespace DbHandlerLib
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class DbFieldAttribute : Attribute
    {
        private string mDBFieldName;
        private bool mAutoGUID;

        public DbFieldAttribute()
        {
            mDBFieldName = "";
        }

        public DbFieldAttribute(string dbFieldName)
        {
            mDBFieldName = dbFieldName;
        }

        public string DBFieldName
        {
            get { return mDBFieldName; }
        }

        public bool AutoGUID
        {
            get { return mAutoGUID; }
            set { mAutoGUID = value; }
        }
    }
}
