/*
 * Moves a camera to a head bone each frame. It copies the bone's rotation without roll, applies
 * the Animator's rotation delta for this frame, and places the camera at the bone plus an offset
 * along the bone's axes. Init must be called before PosChange.
 */
using UnityEngine;

namespace Core.Character
{
    [System.Serializable]
    public class FPCamera
    {
        [SerializeField]
        private Vector3 _camOffset;
        [SerializeField]
        private LayerMask _camLayers;

        private Transform _originTrans;
        private Transform _camTrans;
        private Camera _mainCam;
        private Animator _anim;

        public void Init(Transform originTrans, Transform camTrans)
        {
            _originTrans = originTrans;
            _camTrans = camTrans;
            _mainCam = Camera.main;
            _anim = _originTrans.GetComponentInParent<Animator>();
        }

        private Vector3 _oldPos = Vector3.zero;

        public void PosChange()
        {
            if (_oldPos == Vector3.zero)
            {
                _oldPos = _camTrans.position;
            }

            // The culling mask is applied every frame, replacing any mask set elsewhere.
            _mainCam.cullingMask = _camLayers;

            _camTrans.rotation = _originTrans.rotation;
            var camEular = _camTrans.eulerAngles;
            // Zeroing z removes head roll, which keeps the horizon level.
            camEular.z = 0;
            _camTrans.rotation = Quaternion.Euler(camEular) * _anim.deltaRotation;
            // TransformDirection rotates the offset without scaling it, so _camOffset is in world
            // units along the head's axes.
            _camTrans.position = _originTrans.position + _originTrans.TransformDirection(_camOffset);
            _oldPos = _camTrans.position;
        }
    }
}
