/*
 * Declares EnumMemberAttribute for enum fields; it holds a single string Value.
 */
using System;

namespace System.Runtime.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
	public sealed class EnumMemberAttribute : Attribute
	{
		string value;

		public String Value {
			get { return value; }
			set { this.value = value; }
		}
	}
}
