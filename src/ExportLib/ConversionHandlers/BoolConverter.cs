/*
 * Sets a bool field from integer text: "1" becomes true and any other integer false, e.g. "0" or
 * "2".
 */
using System;
using System.Reflection;

namespace ExportLib.ConversionHandlers
{
    public class BoolConverter : IValueConverter
    {
        public bool CanConvert(object value, FieldInfo info)
        {
            return info.FieldType == typeof(bool);
        }

        public void Convert(object value, FieldInfo fieldInfo, object targetObject)
        {
            if (value == null)
            {
                // Non-integer text such as "true" makes int.Parse throw FormatException.
                throw new NullReferenceException("Bool type can't be null for field " + fieldInfo.Name);
            }
            var parseInt = int.Parse(value.ToString());
            fieldInfo.SetValue(targetObject, parseInt == 1);
        }
    }
}
