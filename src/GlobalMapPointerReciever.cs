/*
 * Gives its GameObject an off-screen map pointer for as long as it is enabled: each enable spawns
 * and binds a fresh pointer, and each disable destroys it.
 */
using UnityEngine;

    public class GlobalMapPointerReciever : MonoBehaviour
    {
        [SerializeField] private Sprite _icon;
        [SerializeField] private Vector3 _targetWorldOffset;

        private GlobalMapObjectPointer _pointer;

        private void OnEnable()
        {
            _pointer = GlobalMapObjectPointer.Get();

            _pointer.SetPointer(transform, _icon, _targetWorldOffset);
        }

        private void OnDisable()
        {
            if (_pointer != null)
                _pointer.Remove();
        }
    }
