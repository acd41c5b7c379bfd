/*
 * Declares DataMemberAttribute for fields and properties, storing Name, IsRequired,
 * EmitDefaultValue and Order.
 */
using System;
namespace System.Runtime.Serialization
{
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
	public sealed class DataMemberAttribute : Attribute
	{
        private bool emit_default = true;
        private bool is_required;
        private string name;
        /// <summary>
        /// Order stays -1 until set, and EmitDefaultValue starts as true.
        /// </summary>
        private int order = -1;

		public bool EmitDefaultValue {
			get { return emit_default; }
			set { emit_default = value; }
		}

		public bool IsRequired {
			get { return is_required; }
			set { is_required = value; }
		}

		public string Name {
			get { return name; }
			set { name = value; }
		}

		public int Order {
			get { return order; }
			set { order = value; }
		}
	}
}
