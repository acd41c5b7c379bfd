/*
 * Armor hook that scales a defence value d by 1 - r·d/(1 + r·d), with r = _damageReducer, and
 * rounds the result; the local defence is 0, so it returns 0.
 */
using UnityEngine;

namespace Core.Stats
{
    public class ArmorReceiver : MonoBehaviour, IArmorable
    {
        [SerializeField] private float _damageReducer = 0.05f;

        public float GetDamage(float value)
        {
            var defence = 0.0f;
            return Mathf.Round(defence * (1 - _damageReducer * defence / (1 + _damageReducer * defence)));
        }
    }
}
