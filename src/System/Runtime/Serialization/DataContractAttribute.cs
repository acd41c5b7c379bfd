/*
 * Declares DataContractAttribute for classes, structs and enums, with settable Name, Namespace and
 * IsReference. It may appear once per type and is not inherited.
 */
using System;
namespace System.Runtime.Serialization
{
	[AttributeUsage(AttributeTargets.Struct | AttributeTargets.Class | AttributeTargets.Enum, AllowMultiple = false, Inherited = false)]
	public sealed class DataContractAttribute : Attribute
	{
		private string name;
		private string ns;
		
		public string Name 
		{ 
			get { return name; } 
			set { name = value; }
		}

		public string Namespace 
		{
			get { return ns; } 
			set { ns = value; }
		}

		public bool IsReference { get; set; }
    }
}
