/*
 * Sets an enum field by parsing the value's text with Enum.Parse, which takes case-sensitive
 * member names or numeric strings; an unknown name throws ArgumentException.
 */
using System;
using System.Reflection;

namespace ExportLib.ConversionHandlers
{
    public class EnumConverter : IValueConverter
    {
        public bool CanConvert(object value, FieldInfo info)
        {
            return info.FieldType.IsEnum;
        }

        public void Convert(object value, FieldInfo fieldInfo, object targetObject)
        {
            object parsedEnum = Enum.Parse(fieldInfo.FieldType, value.ToString());
            fieldInfo.SetValue(targetObject, parsedEnum);
        }
    }
}
