/*
 * DamageReceiver variant that drops any hit whose sender carries _ignoredTag and otherwise defers
 * to the base handling, including its dead check and damage UI.
 */
using UnityEngine;

namespace Core.Stats
{
    public class MobDamageReceiver : DamageReceiver
    {
        [SerializeField] private string _ignoredTag;
        
        public override void Damage(float value, GameObject sender)
        {
            if (!sender.CompareTag(_ignoredTag))
            {
                base.Damage(value, sender);
            }
        }
    }
}
