/*
 * Fills an array-typed field from bracketed, semicolon-separated text. Each element is run through
 * the wrapped converters into an object-typed proxy field and then cast to the array's element
 * type.
 */
using System;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace ExportLib.ConversionHandlers
{
    public class ArrayConverter : IValueConverter
    {
        private IValueConverter _composite;

        public ArrayConverter(params IValueConverter[] converters)
        {
            _composite = new CompositeConverter(converters);
        }

        public void Convert(object value, FieldInfo fieldInfo, object targetObject)
        {
            // Example: "[1;2;3]" loses every bracket and splits into "1", "2", "3"; exactly "[]"
            // gives an empty array.
            string[] array = ((string)value == "[]") ? Array.Empty<string>() : 
                value.ToString().Replace("[", string.Empty).Replace("]", string.Empty).Split(';');
            Type elemType = fieldInfo.FieldType.GetElementType();
            Array result = Array.CreateInstance(elemType, array.Length);

            for (int i = 0; i < array.Length; i++)
            {
                // The proxy's object field lets the composite converters run without knowing the
                // element type; the cast below turns the result into it.
                var proxy = new ArrElementProxy();
                var proxyObjInfo = proxy.GetType().GetField("obj");
                var str = array[i];
                _composite.Convert(str, proxyObjInfo, proxy);
                result.SetValue(System.Convert.ChangeType(proxy.obj, elemType, System.Globalization.CultureInfo.InvariantCulture), i);
            }
                
            fieldInfo.SetValue(targetObject, result);
        }

        public bool CanConvert(object value, FieldInfo info)
        {
            // Checks only that both brackets appear, not that the field is an array.
            return value.ToString().Contains("[") && value.ToString().Contains("]");
        }
        internal class ArrElementProxy
        {
            public object obj;    
        }
    }
}
