/*
 * Switches an island's map pointer receiver off while the death pointer targets that island, and
 * back on otherwise, checking in LateUpdate after DeathIndicator's Update.
 */
using UnityEngine;

namespace Core.GlobalMap
{
    [RequireComponent(typeof(AreaIsland))]
    public class IslandPointerModifier : MonoBehaviour
    {
        private AreaIsland _areaIsland;
        private GlobalMapPointerReciever _globalMapPointerReciever;
        private bool _deathPointer;

        private void Awake()
        {
            _areaIsland = GetComponent<AreaIsland>();
            _globalMapPointerReciever = GetComponentInChildren<GlobalMapPointerReciever>(true);
        }

        void LateUpdate()
        {
            var hasDeathPointer = DeathIndicator.Pointer != null;
            // The check is redone only when the death pointer appears or disappears, not on every
            // frame.
            if (_deathPointer != hasDeathPointer)
            {
                _globalMapPointerReciever.enabled = !hasDeathPointer ||
                                                    DeathIndicator.Pointer.GetTarget() != _areaIsland.transform;
                _deathPointer = hasDeathPointer;
            }
        }
    }
}
