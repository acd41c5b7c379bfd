using System;
using System.Collections.Generic;
using System.Globalization;

namespace GALMEZA
{
	/// <summary>
	/// Values are kept as set (stats defaults come in as raw strings) and converted to the asked
	/// type on read; a missing key reads as default.
	/// </summary>
	public class PropertyContainer : IPropertyContainer
	{
		private Dictionary<string, object> _properties = new Dictionary<string, object>();

		public IEnumerable<KeyValuePair<string, object>> Properties => _properties;

		public bool ContainsProperty(string key)
		{
			return _properties.ContainsKey(key);
		}

		public T GetProperty<T>(string key)
		{
			if (!_properties.TryGetValue(key, out var value) || value == null)
			{
				return default(T);
			}

			if (value is T result)
			{
				return result;
			}

			return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
		}

		public void SetProperty(string key, object value)
		{
			_properties[key] = value;
		}

		public void RemoveProperty(string key)
		{
			_properties.Remove(key);
		}
	}
}
