/*
 * Names the table for a DbRec subclass. DbRec reads it only from the concrete class and throws
 * when it is absent, and the name goes into SQL text as written.
 */
using System;

namespace DbHandlerLib
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class DbTableAttribute : Attribute
    {
        private string mTableName;
        public DbTableAttribute(string tableName)
        {
            mTableName = tableName;
        }

        public string TableName
        {
            get { return mTableName; }
        }
    }
}
