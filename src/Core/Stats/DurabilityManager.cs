/*
 * Declares OnDestroy and OnDamaged events for inspector wiring and caches the required GameStats
 * component in Start.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Core.Stats
{
    [RequireComponent(typeof(GameStats))]
    public class DurabilityManager : MonoBehaviour
    {
        private GameStats _gameStats;

        public UnityEvent OnDestroy;
        public UnityEvent OnDamaged;

        private void Start()
        {
            _gameStats = GetComponent<GameStats>();
        }

        public void ReduceDurability(float value)
        {
        }
    }
}
