/*
 * Holds a nullable int for a DbRec field. NumValue reads a missing value as 0, while GetValue
 * still returns null, so an empty field is written back as NULL.
 */
namespace DbHandlerLib.DataTypes
{
    public class DbInt : IDbField
    {
        public int? Value { get; set; }

        public int NumValue
        {
            get { return Value ?? 0; }
        }

        public void SetValue(object newValue)
        {
            Value = (int?)newValue;
        }

        public object GetValue()
        {
            return Value;
        }
    }
}
