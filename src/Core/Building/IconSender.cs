/*
 * Empty component with no members; being attached is all it does.
 */
using UnityEngine;

namespace Core.Building
{
    public class IconSender : MonoBehaviour
    {
    }
}
