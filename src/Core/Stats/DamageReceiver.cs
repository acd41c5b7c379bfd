/*
 * Entry point for damage on an object whose stats implement IStatsable. A hit is accepted only
 * while the attached SharedLogicPlayerStats reports the player as alive. Each accepted hit first
 * makes the shared ShowDamageUI visible, then hands the value and sender to
 * IStatsable.ProceedDamage. Both references are looked up in Start, so Damage and CanBeDamaged
 * rely on Start having run.
 */
using SimpleUI;
using UnityEngine;

namespace Core.Stats
{
    [RequireComponent(typeof(IStatsable))]
    public class DamageReceiver : MonoBehaviour, IDamageable
    {
        private IStatsable _playerStats;
        private SharedLogicPlayerStats _sharedLogicStats;
        private ShowDamageUI _showDamage;

        private void Start()
        {
            _playerStats = GetComponent<IStatsable>();
            _sharedLogicStats = GetComponent<SharedLogicPlayerStats>();
        }

        public virtual void Damage(float value, GameObject sender)
        {
            if (!_sharedLogicStats.IsDied())
            {
                _showDamage = SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Get<ShowDamageUI>();
                
                // Get returns null until the panel exists, so the first hit creates it through
                // Show<T> and later hits reuse the instance.
                if (_showDamage == null)
                {
                    SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Show<ShowDamageUI>();
                }
                else
                {
                    _showDamage.Show();
                }
                
                _playerStats.ProceedDamage(value, sender);
            }
        }

        public bool CanBeDamaged()
        {
            return !_sharedLogicStats.IsDied();
        }

        public bool CanBeCritical()
        {
            return false;
        }
    }
}
