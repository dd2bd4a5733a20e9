/*
 * Holds a nullable DateTime for a DbRec field, and SetValue needs a boxed DateTime or null.
 * ToString formats the value as dd.MM.yyyy or with the given format string, and returns the text
 * null when no value is set.
 */
using System;

namespace DbHandlerLib.DataTypes
{
    public class DbDateTime : IDbField
    {
        private DateTime? Value { get; set; }

        public void SetValue(object newValue)
        {
            Value = (DateTime?)newValue;
        }

        public object GetValue()
        {
            return Value;
        }

        public override string ToString()
        {
            return (GetValue() != null) ? ((DateTime)GetValue()).ToString("dd.MM.yyyy") : "null";
        }

        public string ToString(string formatString)
        {
            return (GetValue() != null) ? ((DateTime)GetValue()).ToString(formatString) : "null";
        }
    }
}
