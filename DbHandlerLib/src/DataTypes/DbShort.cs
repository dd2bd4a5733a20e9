/*
 * Holds a nullable short for a DbRec field; SetValue needs exactly a boxed short or null, so a
 * boxed Int32 throws.
 */
namespace DbHandlerLib.DataTypes
{
    public class DbShort : IDbField
    {
        private short? Value { get; set; }

        public void SetValue(object newValue)
        {
            Value = (short?)newValue;
        }

        public object GetValue()
        {
            return Value;
        }
    }
}
