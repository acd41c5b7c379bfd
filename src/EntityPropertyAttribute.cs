/*
 * Empty marker attribute for inspector properties; it carries no data of its own.
 */
using UnityEngine;

public class EntityPropertyAttribute : PropertyAttribute
{

}
