/*
 * Dispatches to the first wrapped converter whose CanConvert accepts the value and field, so the
 * order of the constructor arguments sets priority.
 */
using System.Collections.Generic;
using System.Reflection;

namespace ExportLib.ConversionHandlers
{
    public class CompositeConverter : IValueConverter
    {
        private readonly IEnumerable<IValueConverter> _converters;

        public CompositeConverter()
        {}

        public CompositeConverter(params IValueConverter[] converters)
        {
            _converters = converters;
        }

        /// <summary>
        /// True when at least one wrapped converter accepts the value and field.
        /// </summary>
        public bool CanConvert(object value, FieldInfo info)
        {
            foreach (var valueConverter in _converters)
            {
                if (valueConverter.CanConvert(value, info))
                    return true;
            }
            return false;
        }

        public void Convert(object value, FieldInfo fieldInfo, object targetObject)
        {
            foreach (var valueConverter in _converters)
            {
                if (valueConverter.CanConvert(value, fieldInfo))
                {
                    valueConverter.Convert(value, fieldInfo, targetObject);
                    // Only the first matching converter runs; when none matches, the field is left
                    // unchanged and no error is raised.
                    return;
                }
            }
        }
    }
}
