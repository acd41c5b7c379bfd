/*
 * Attribute carrying a single name string given at construction.
 */
using System;
namespace ExportLib
{
    public class GooglePageRef : Attribute
    {
        public string Name;

        public GooglePageRef(string name)
        {
            Name = name;
        }
    }
}
