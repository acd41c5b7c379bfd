/*
 * Holds a build piece's placement settings and the checks it needs: whether a collider is an
 * anchor by tag, whether the piece's boxes overlap anything on the check layers, and which yaw
 * around an anchor is free and closest to the camera's heading. MoveAnchorToPosition snaps the
 * piece to an anchor with the configured offsets. GetOptimalAnchorAngle calls it and CheckVolume
 * for each candidate yaw, then restores every transform it touched.
 */
namespace Core.Building
{
    using System;
    using UnityEngine;

    [Serializable]
    public class BuildParameters
    {
        [SerializeField]
        private string _anchorTag = "Anchor";

        [SerializeField]
        private LayerMask _checkLayers;

        [SerializeField]
        private Vector3 _offsetPos;

        [SerializeField]
        private Vector3 _offsetRot;

        [SerializeField]
        private BoxCollider[] _colliders;

        public bool CheckAnchor(Collider col)
        {
            return col.CompareTag(_anchorTag);
        }

        /// <summary>
        /// Returns true only if no box overlaps; the first hit stops the scan, and an empty
        /// collider array counts as free.
        /// </summary>
        public bool CheckVolume()
        {
            bool isEmpty = true;
            for (int i = 0; i < _colliders.Length; i++)
            {
                // TransformDirection rotates the center without scaling it, and the box size is
                // halved because CheckBox takes half extents; neither accounts for transform
                // scale.
                Vector3 pos = _colliders[i].transform.position + _colliders[i].transform.TransformDirection(_colliders[i].center);
                Vector3 size = _colliders[i].size * 0.5f;
                Quaternion rot = _colliders[i].transform.rotation;

                // Trigger colliders are ignored, so pieces still in placement, whose colliders
                // BuildUnit sets as triggers, never block the check.
                if (Physics.CheckBox(pos, size, rot, _checkLayers, QueryTriggerInteraction.Ignore))
                {
                    isEmpty = false;
                    break;
                }
            }
            return isEmpty;
        }

        public bool GetOptimalAnchorAngle(Transform anchorTrans, Transform buildTrans, Transform camTrans, ref Vector3 optimalAnchorAngle, int deltaRot)
        {
            bool result = false;
            Vector3 basePos = buildTrans.position;
            Quaternion baseRot = buildTrans.rotation;
            Quaternion anchorRot = anchorTrans.rotation;

            float camTargetDeltaAngle = Mathf.Infinity;
            // Probes 360/deltaRot yaws; with deltaRot 90, anchor yaw 10 and camera yaw 100,
            // candidates 10, 100, 190 and 280 give deltas 90, 0, 90 and 180, so 100 is kept if its
            // volume is free.
            for (int i = 0; i < 360; i += deltaRot)
            {
                MoveAnchorToPosition(anchorTrans, buildTrans);
                bool isEmpty = CheckVolume();

                float angleA = anchorTrans.eulerAngles.y;
                float angleB = camTrans.eulerAngles.y;
                float delta = Mathf.Abs(Mathf.DeltaAngle(angleA, angleB));
                // The strict comparison keeps the earliest free angle when two candidates are
                // equally close to the camera.
                if (isEmpty && delta < camTargetDeltaAngle)
                {
                    result = true;
                    camTargetDeltaAngle = delta;
                    optimalAnchorAngle = anchorTrans.eulerAngles;
                }

                anchorTrans.eulerAngles += Vector3.up * deltaRot;
            }

            // The probe moves the real transforms, so the originals are put back and the answer
            // leaves only through the ref argument and the return value.
            anchorTrans.rotation = anchorRot;
            buildTrans.position = basePos;
            buildTrans.rotation = baseRot;

            return result;
        }

        public void MoveAnchorToPosition(Transform anchorTrans, Transform buildTrans)
        {
            // The position offset is applied in the anchor's local space, and the rotation offset
            // is added to its Euler angles.
            buildTrans.position = anchorTrans.position + anchorTrans.TransformDirection(_offsetPos);
            buildTrans.eulerAngles = anchorTrans.eulerAngles + _offsetRot;
        }
    }
}
