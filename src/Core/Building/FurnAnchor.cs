/*
 * Registers each enabled anchor in a shared static dictionary keyed by its transform and removes
 * it on disable, so other code can look up an anchor from a transform. The level comes from a
 * BuildUnit on the direct parent and is cached after the first call. The type is exposed as a
 * byte.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Core.Building
{
    public class FurnAnchor : MonoBehaviour
    {
        #region Static

        /// <summary>
        /// Created lazily on first access through Anchors.
        /// </summary>
        private static Dictionary<Transform, FurnAnchor> _anchors; 

        public static Dictionary<Transform, FurnAnchor> Anchors
        {
            get
            {
                if (_anchors == null)
                {
                    _anchors = new Dictionary<Transform, FurnAnchor>();
                }

                return _anchors;
            }
        }

        #endregion

        [SerializeField]
        private FurnAnchorType _type;
        private bool _placingLevelCalculated;
        private int _placingLevel;
        public virtual void OnEnable()
        {
            // Dictionary.Add throws if this transform is already registered, so OnEnable and
            // OnDisable must stay paired.
            Anchors.Add(transform, this);
        }

        public int GetLevel()
        {
            if (_placingLevelCalculated)
                return _placingLevel;
            if (transform.parent != null)
            {
                BuildUnit buildUnit = transform.parent.GetComponent<BuildUnit>();
                if (buildUnit != null)
                {
                    _placingLevel = buildUnit.GetLevel();
                }
            }
            // The flag is set even when no parent BuildUnit was found, so later calls keep
            // returning 0 even after reparenting.
            _placingLevelCalculated = true;
            return _placingLevel;
        }
        public byte GetType()
        {
            return (byte)_type;
        }

        private void OnDisable()
        {
            Anchors.Remove(transform);
        }
    }
}
