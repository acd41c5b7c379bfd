/*
 * Animal armor hook that requires GameStats on its object and answers every GetDamage call with a
 * fixed -1.
 */
using UnityEngine;

namespace Core.Stats
{
    [RequireComponent(typeof(GameStats))]
    public class AnimalArmorReceiver : MonoBehaviour, IArmorable
    {
        private GameStats _gameStats;

        public float GetDamage(float value)
        {
            return -1.0f;
        }
    }
}
