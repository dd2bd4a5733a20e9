/*
 * Holds a nullable double for a DbRec field. NumValue reads a missing value as 0.0, while GetValue
 * still returns null, so an empty field is written back as NULL.
 */
namespace DbHandlerLib.DataTypes
{
    public class DbDouble : IDbField
    {
        public double? Value { get; set; }

        public double NumValue
        {
            get { return Value ?? 0.0; }
        }

        public void SetValue(object newValue)
        {
            Value = (double?)newValue;
        }

        public object GetValue()
        {
            return Value;
        }
    }
}
