/*
 * Inspector property attribute that carries a fallback string, "None" unless the constructor
 * supplies another.
 */
using UnityEngine;

public class DropAttribute : PropertyAttribute
{
    public string DefaultValue = "None";

    public DropAttribute(){}

    public DropAttribute(string defaultValue)
    {
        DefaultValue = defaultValue;
    }
}
