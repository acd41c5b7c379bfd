/*
 * Lets a scene object spawn its configured effect type through EffectsManager, shifting the hit
 * position by a serialized offset first.
 */
using UnityEngine;

namespace Effects
{
    public class ImpactEffect : MonoBehaviour, IImpactEffect
    {
        [SerializeField] private Vector3 _effectOffset = new Vector3(0, 0, 0);

        [SerializeField] private EffectType _type;

        public void Impact(Vector3 pos, Vector3 rot)
        {
            EffectsManager.Instance.Generate(_type, pos + _effectOffset, rot);
        }

    }
}
