/*
 * Marker attribute with no data; only its presence can be checked.
 */
using System;


namespace ExportLib
{
	public class NewIfEmpty : Attribute
	{
		public NewIfEmpty()
		{

		}


	}
}
