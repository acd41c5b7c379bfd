/*
 * Treats a component as the player's when its hierarchy root is tagged with PlayerTag.
 */
using UnityEngine;

namespace Core.Character
{
    public static class IsPlayerChecker
    {
        public static string PlayerTag = "Player";
        public static bool IsPlayerComponent(this Component comp)
        {
            return comp.transform.root.CompareTag(PlayerTag);
        }
    }
}
