/*
 * Attribute holding lower and upper bounds as objects; the Range extension unboxes them to the
 * type being clamped.
 */
using System;

namespace ExportLib
{
    public class Range : Attribute
    {
        public object Min;
        public object Max;

        public Range(object min, object max)
        {
            Min = min;
            Max = max;
        }
    }
}
