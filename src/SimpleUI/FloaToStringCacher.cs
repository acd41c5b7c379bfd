/*
 * Caches a one-decimal string for each exact float key, turning a comma separator into a dot, so
 * 1.5f gives "1.5".
 */
using System.Collections.Generic;
using UnityEngine;

namespace SimpleUI
{
	public class FloaToStringCacher
	{
		static Dictionary<float, string> _cache = new Dictionary<float, string>();

		public static string GetString(float value)
		{
			if (!_cache.ContainsKey(value))
			{
				_cache.Add(value, value.ToString("F1").Replace(",", "."));
			}

			return _cache[value];
		}
	}
}
