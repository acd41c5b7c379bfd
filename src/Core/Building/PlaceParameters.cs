/*
 * Holds the check layers, a position offset and a set of box colliders. CheckVolume tests whether
 * those boxes would overlap anything if placed at a given transform.
 */
using System;
using UnityEngine;

namespace Core.Building
{
    [Serializable]
    public class PlaceParameters
    {
        [SerializeField] private LayerMask _checkLayers;
        [SerializeField] private Vector3 _offsetPos;
        [SerializeField] private BoxCollider[] _colliders;

        /// <summary>
        /// Each box is centred by rotating its collider centre with placeTrans, and uses half its
        /// size with no scaling. Triggers are ignored, and the first overlap returns false. An
        /// empty collider array always returns true.
        /// </summary>
        public bool CheckVolume(Transform placeTrans)
        {
            bool correctVolume = true;
            for (int i = 0; i < _colliders.Length; i++)
            {
                Vector3 boxPos = placeTrans.position + placeTrans.TransformDirection(_colliders[i].center);
                Vector3 halfScaleSize = _colliders[i].size * 0.5f;
                Quaternion boxRot = placeTrans.rotation;

                if (Physics.CheckBox(boxPos, halfScaleSize, boxRot, _checkLayers,
                    QueryTriggerInteraction.Ignore))
                {
                    correctVolume = false;
                    break;
                }
            }

            return correctVolume;
        }

        public Vector3 GetOffsetPos()
        {
            return _offsetPos;
        }
    }
}
