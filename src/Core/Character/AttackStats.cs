/*
 * Serializable attack tuning values; the default layer mask ~0 has every bit set, so it selects
 * every layer.
 */
using UnityEngine;

namespace Core.Character
{
    [System.Serializable]
    public class AttackStats
    {
        public float AttackLength = 1.5f;
        public float AttackWidth = 5;
        public float AttackSpeed = 1;
        public LayerMask AttackLayer = ~0;
        public float Damage = 10;
    }
}
