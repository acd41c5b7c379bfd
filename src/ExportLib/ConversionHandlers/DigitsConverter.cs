/*
 * Parses numeric text into a numeric field or property, accepting ',' as well as '.' as the
 * decimal point.
 */
using System.Linq;
using System.Reflection;
using System.Globalization;

namespace ExportLib.ConversionHandlers
{
    public class DigitsConverter : IValueConverter
    {
        public bool CanConvert(object value, FieldInfo info)
        {
            // Accepts text made only of digits once '.', ',' and spaces are removed, so "1 234,5"
            // passes but "-3" and "1e5" do not.
            return value.ToString()
                        .Replace(".", string.Empty)
                        .Replace(",", string.Empty)
                        .Replace(" ", string.Empty)
                        .All(char.IsDigit);
        }

        public void Convert(object value, FieldInfo fieldInfo, object targetObject)
        {
            var type = fieldInfo.FieldType;
            var replacedVal = value.ToString();
            // Example: "1 234,5" becomes "1234.5"; text with both separators such as "1,234.5"
            // becomes "1.234.5" and fails to parse.
            replacedVal = replacedVal.Replace(',', '.').Replace(" ", string.Empty);
            // A cloned culture is used so '.' can be set as the decimal separator without changing
            // CurrentCulture itself.
            var culture = (CultureInfo)CultureInfo.CurrentCulture.Clone();
            culture.NumberFormat.CurrencyDecimalSeparator = ".";
            culture.NumberFormat.NumberDecimalSeparator = ".";
            fieldInfo.SetValue(targetObject, System.Convert.ChangeType(replacedVal, type, culture));
        }

        /// <summary>
        /// This overload turns ',' into '.' and parses with the invariant culture, so its result
        /// does not depend on the device locale.
        /// </summary>
        public void Convert(object value, PropertyInfo propertyInfo, object targetObject)
        {
            var type = propertyInfo.PropertyType;
            var replacedVal = value.ToString();
            // Unlike the field overload, spaces are kept here.
            replacedVal = replacedVal.Replace(',', '.');
            propertyInfo.SetValue(targetObject, System.Convert.ChangeType(replacedVal, type, CultureInfo.InvariantCulture), null);
        }
    }
}
