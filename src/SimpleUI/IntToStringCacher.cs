/*
 * Returns cached decimal strings for ints. The static constructor prefills the cache for 0 to 100,
 * and any other value is added on first use.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SimpleUI
{
	public class IntToStringCacher
	{
		static Dictionary<int, string> _cache;

        static IntToStringCacher()
        {
            _cache = new Dictionary<int, string>();

            for (int i = 0; i <= 100; i++)
            {
                _cache.Add(i, i.ToString());
            }
        }

        public static string GetString(int value)
		{
			if (!_cache.ContainsKey(value))
			{
				_cache.Add(value, value.ToString());
			}

			return _cache[value];
		}

		public static string GetString(float value)
		{
			// The cast truncates toward zero: 3.9f gives "3" and -2.7f gives "-2".
			return GetString((int)value);
		}
	}
}
