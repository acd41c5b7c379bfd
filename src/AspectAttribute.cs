/*
 * Empty marker attribute for Unity serialized fields, holding no data.
 */
using UnityEngine;

public class AspectAttribute : PropertyAttribute
{
}
