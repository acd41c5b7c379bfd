/*
 * Converts any value whose text has no square brackets to the field's type with Convert.ChangeType
 * under the invariant culture.
 */
using System;
using System.Reflection;

namespace ExportLib.ConversionHandlers
{
    public class DefaultTypeConverter : IValueConverter
    {
        public bool CanConvert(object value, FieldInfo info)
        {
            return !value.ToString().Contains("[") && !value.ToString().Contains("]");
        }

        public void Convert(object value, FieldInfo fieldInfo, object targetObject)
        {
            Type fieldType = fieldInfo.FieldType;
            // Null into a Nullable<T> field is stored as null directly.
            if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(Nullable<>) && value == null)
            {
                fieldInfo.SetValue(targetObject, null);
                return;
            }
            // Nullable<T> is unwrapped to T for the conversion, e.g. "3.5" for a float? field
            // becomes 3.5f.
            fieldInfo.SetValue(targetObject, System.Convert.ChangeType(value, Nullable.GetUnderlyingType(fieldType) ?? fieldType, System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
