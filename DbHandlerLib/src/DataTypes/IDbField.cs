/*
 * Declares untyped get and set access to one field's value.
 */
namespace DbHandlerLib.DataTypes
{
    public interface IDbField
    {
        void SetValue(object newValue);
        object GetValue();
    }
}
