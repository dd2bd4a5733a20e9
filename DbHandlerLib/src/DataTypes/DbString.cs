/*
 * Holds a string for a DbRec field. Text and ToString give an empty string when the value is null,
 * while GetValue returns the null itself, so the field is written back as NULL.
 */
namespace DbHandlerLib.DataTypes
{
    public class DbString : IDbField
    {
        private string Value { get; set; }

        public string Text
        {
            get { return Value ?? ""; }
        }

        public void SetValue(object newValue)
        {
            Value = (string)newValue;
        }

        public object GetValue()
        {
            return Value;
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
