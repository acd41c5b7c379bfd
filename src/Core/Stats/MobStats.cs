/*
 * Simple health pool for mobs. Each ProceedDamage subtracts the value, then raises OnDie when
 * health is zero or below and OnDamage otherwise. For example, with 10 health a hit of 4 leaves 6
 * and raises OnDamage, and a further hit of 6 leaves 0 and raises OnDie.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Core.Stats
{
    public class MobStats : MonoBehaviour, IStatsable
    {
        [SerializeField] private float _health;
        public UnityEvent OnDie;
        public UnityEvent OnDamage;
        
        public void ProceedDamage(float value, GameObject sender)
        {
            _health -= value;

            if (_health <= 0.0f)
            {
                OnDie.Invoke();
            }
            else
            {
                OnDamage.Invoke();
            }
        }
    }
}
