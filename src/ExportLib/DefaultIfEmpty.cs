/*
 * Attribute holding a default value object, stored exactly as passed in.
 */
using System;

namespace ExportLib
{
    public class DefaultIfEmpty : Attribute
    {
        public object DefaultValue;

        public DefaultIfEmpty(object defaultValue)
        {
            DefaultValue = defaultValue;
        }
    }
}
