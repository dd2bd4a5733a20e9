/*
 * Holds a nullable byte for a DbRec field; SetValue needs exactly a boxed byte or null, so a boxed
 * Int32 throws InvalidCastException.
 */
namespace DbHandlerLib.DataTypes
{
    public class DbByte : IDbField
    {
        private byte? Value { get; set; }

        public void SetValue(object newValue)
        {
            Value = (byte?)newValue;
        }

        public object GetValue()
        {
            return Value;
        }
    }
}
