/*
 * Holds a nullable bool for a DbRec field; SetValue accepts only a boxed bool or null and throws
 * InvalidCastException for anything else.
 */
namespace DbHandlerLib.DataTypes
{
    public class DbBool : IDbField
    {
        private bool? Value { get; set; }

        public void SetValue(object newValue)
        {
            Value = (bool?)newValue;
        }

        public object GetValue()
        {
            return Value;
        }
    }
}
