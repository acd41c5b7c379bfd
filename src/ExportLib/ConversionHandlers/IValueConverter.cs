/*
 * Checks whether a value suits a field, then writes it onto a target object.
 */
using System.Reflection;

namespace ExportLib.ConversionHandlers
{
    public interface IValueConverter
    {
        bool CanConvert(object value, FieldInfo info);

        void Convert(object value, FieldInfo fieldInfo, object targetObject);
    }
}
