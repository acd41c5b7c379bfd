/*
 * Reflection helpers that read values from custom attributes on types and fields, and clamp
 * numbers to the bounds of a Range attribute on a field. RangeIfNumeric parses a value to the
 * field's type and passes it to Range, which reads Min and Max through GetFieldAttributeValue and
 * hands them to Clamp.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Globalization;

namespace ExportLib
{
    public static class AttributeExtensions
    {
        /// <summary>
        /// Takes the first TAttribute on the type, inherited ones included, and maps it through the
        /// selector; when there is none it returns default(TValue), such as null or 0.
        /// </summary>
        public static TValue GetAttributeValue<TAttribute, TValue>(this Type type, Func<TAttribute, TValue> valueSelector)
            where TAttribute : Attribute
        {
            if (type.GetCustomAttributes(typeof(TAttribute), true).FirstOrDefault() is TAttribute att)
            {
                return valueSelector(att);
            }

            return default;
        }

        /// <summary>
        /// Same lookup on a field; for Range.Min or Range.Max, a missing attribute yields a null
        /// object.
        /// </summary>
        public static TValue GetFieldAttributeValue<TAttribute, TValue>(this FieldInfo fieldInfo,
            Func<TAttribute, TValue> valueSelector)
            where TAttribute : Attribute
        {
            if (fieldInfo.GetCustomAttributes(typeof(TAttribute), true).FirstOrDefault() is TAttribute att)
            {
                return valueSelector(att);
            }

            return default;
        }

        /// <summary>
        /// задан ли у поля атрибут Range
        /// </summary>
        public static bool CanRangeFieldByAttribute(this FieldInfo fieldInfo)
        {
            return Attribute.IsDefined(fieldInfo, typeof(Range));
        }

        /// <summary>
        /// Only float fields are handled: the value's text is parsed, so "2.5" becomes 2.5f, and
        /// then clamped; any other field type throws.
        /// </summary>
        public static object RangeIfNumeric(this object value, FieldInfo fieldInfo)
        {
            var typeCode = Type.GetTypeCode(fieldInfo.FieldType);

            // Числа с плавающей точкой приходят с разделителем ".", поэтому конвертируем
            // с инвариантной культурой, независимо от текущего языка/локали

            switch (typeCode)
            {
                case TypeCode.Single:
                    return Range(float.Parse(value.ToString(), CultureInfo.InvariantCulture.NumberFormat),
                        fieldInfo);
            }

            throw new NotImplementedException("Range attribute not implemented for this type code : " + typeCode);
        }


        /// <summary>
        /// Min and Max are unboxed to T, so the field must carry Range with bounds boxed as exactly
        /// T, such as 0f and 1f for a float field; an int bound or a missing attribute fails the
        /// cast.
        /// </summary>
        public static T Range<T>(this T value, FieldInfo fieldInfo) where T : IComparable<T>
        {
            var minVal = (T) fieldInfo.GetFieldAttributeValue((Range atr) => atr.Min);
            var maxVal = (T) fieldInfo.GetFieldAttributeValue((Range atr) => atr.Max);

            return value.Clamp(minVal, maxVal);
        }

        /// <summary>
        /// Min is checked first, so Clamp(5, 0, 3) returns 3 and Clamp(-1, 0, 3) returns 0.
        /// </summary>
        public static T Clamp<T>(this T val, T min, T max) where T : IComparable<T>
        {
            if (val.CompareTo(min) < 0) return min;
            else if (val.CompareTo(max) > 0) return max;
            else return val;
        }
    }
}
