/*
 * Builds a Dictionary<K,V> field from text such as "{a:1;b:2}". The braces are stripped, the text
 * is split into pairs on ';' and each pair on ':'. Both sides go through the wrapped converters
 * into object fields of a proxy. They are then cast to the dictionary's generic argument types and
 * added.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;

namespace ExportLib.ConversionHandlers
{
    public class DictionaryConverter : IValueConverter
    {
        private readonly IValueConverter _composite;

        public DictionaryConverter(params IValueConverter[] converters)
        {
            _composite = new CompositeConverter(converters);
        }

        public bool CanConvert(object value, FieldInfo info)
        {
            var stringVal = value.ToString();
            // The field must be exactly a constructed Dictionary<,>; a field typed as
            // IDictionary<,> does not match.
            var isDictionary = info.FieldType.IsGenericType && info.FieldType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.Dictionary<,>);
            return stringVal.Contains("{")
                && stringVal.Contains("}") 
                && stringVal.Contains(":")
                && isDictionary;
        }

        public void Convert(object value, FieldInfo fieldInfo, object targetObject)
        {
            var dict = (IDictionary)Activator.CreateInstance(fieldInfo.FieldType);
            var values = value.ToString();
            // Braces are removed wherever they occur, not only at the ends.
            values = values.Replace("{", string.Empty).Replace("}", string.Empty);
            var keyvals = values.Split(';');

            foreach (var keyval in keyvals)
            {
                // Only the first two tokens are used, so "a:b:c" keeps "a" and "b"; an entry
                // without ':', such as the empty one after a trailing ';', throws
                // IndexOutOfRangeException.
                var toks = keyval.Split(':');
                var keyStr = toks[0].Trim();
                var valueStr = toks[1].Trim();
                var proxy = new KeyValuePairProxy();
                _composite.Convert(keyStr, proxy.GetType().GetField("key"), proxy);
                _composite.Convert(valueStr, proxy.GetType().GetField("value"), proxy);
                // Duplicates are detected on the converted proxy key, before the cast to the key
                // type, and abort the whole conversion.
                if (dict.Contains(proxy.key))
                {
                    throw new Exception("already contains key:" + proxy.key);
                    
                }

                var genTypes = fieldInfo.FieldType.GetGenericArguments();
                dict.Add(System.Convert.ChangeType(proxy.key, genTypes[0], System.Globalization.CultureInfo.InvariantCulture),
                    System.Convert.ChangeType(proxy.value, genTypes[1], System.Globalization.CultureInfo.InvariantCulture));
            }
            fieldInfo.SetValue(targetObject, dict);
        }

        private sealed class KeyValuePairProxy
        {
            public object key;
            public object value;
        }
    }
}
