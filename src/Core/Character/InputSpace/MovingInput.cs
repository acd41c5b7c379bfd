/*
 * Turns the movement axes into a clamped 2D move vector and the mouse axes into a world-space aim
 * point. Init must run first: it creates a "CharTarget" object whose rotation holds the view yaw
 * and pitch. Each full SetInputs call does one of two things. It turns that rotation with the
 * mouse, or, when a look-at transform is set, eases it toward that transform. It then clamps the
 * pitch, places the object _targetOffset away from the head along that rotation, and returns its
 * position as the aim point.
 */
using System;
using Core.Settings;
using CustomInput;
using UnityEngine;

namespace Core.Character.InputSpace
{
    [Serializable]
    public class MovingInput
    {
        [SerializeField]
        private string _moveVertInput = "Vertical";
        [SerializeField]
        private string _moveHorInput = "Horizontal";

        [SerializeField]
        private string _mouseVertInput = "Mouse Y";
        [SerializeField]
        private string _mouseHorInput = "Mouse X";

        [SerializeField]
        private Transform _lookAtTrans;

        /// <summary>
        /// Created by Init and never given a parent, so its local rotation equals its world
        /// rotation.
        /// </summary>
        private Transform _targetTrans;
        private Transform _headTrans;

        [SerializeField]
        private Vector3 _targetOffset = new Vector3(0f, 0f, 10f);

        [SerializeField]
        private float _targetSens = 3f;
        [SerializeField]
        private float _lookAtTargetSens = 3f;
        [SerializeField]
        private float _minLimit = -10f;
        [SerializeField]
        private float _maxLimit = 80f;

        /// <summary>
        /// Yaw and pitch carried between frames; in look-at mode it is the smoothed value lagging
        /// behind the exact direction. Its z stays zero from Init.
        /// </summary>
        private Vector3 _newTargetAngle;

        private void OnEnable()
        {
            SettingsController.onSettingsUpdated += UpdateSettings;
        }

        private void OnDisable()
        {
            SettingsController.onSettingsUpdated -= UpdateSettings;
        }

        /// <summary>
        /// Replaces the mouse sensitivity with the Sensetivity value from SettingsController.
        /// </summary>
        void UpdateSettings() {
            
            _targetSens = SettingsController.GetSettingsByType(SettingsController.SettingsType.Sensetivity);
        }
        
        /// <summary>
        /// Must be called before SetInputs. It also resets the stored angles and starts the target
        /// at the rotation of the head's root object.
        /// </summary>
        public void Init(Transform headTrans)
        {
            _headTrans = headTrans;
            _targetTrans = new GameObject("CharTarget").transform;
            _targetTrans.rotation = headTrans.root.rotation;
            _newTargetAngle = Vector3.zero;
        }

        public void SetInputs(out Vector2 moveInput, out Vector3 targetPos, float deltaTime)
        {
            SetInputs(out moveInput);

            float mouseY = CustomAxis.AllAxis[_mouseVertInput].GetAxisValue();
            float mouseX = CustomAxis.AllAxis[_mouseHorInput].GetAxisValue();

            // Free look: each angle eases from its current value toward current plus mouse delta
            // times _targetSens, with t = deltaTime * _lookAtTargetSens. Mouse Y is subtracted
            // because a positive x rotation in Unity tilts the view down. LerpAngle takes the
            // short way across 0/360, so 359 toward 361 passes through 0.
            if (_lookAtTrans == null)
            {
                _newTargetAngle.y = Mathf.LerpAngle(_targetTrans.localEulerAngles.y, _targetTrans.localEulerAngles.y + mouseX * _targetSens, 
                                                    deltaTime * _lookAtTargetSens);
                _newTargetAngle.x = Mathf.LerpAngle(_targetTrans.localEulerAngles.x, _targetTrans.localEulerAngles.x - mouseY * _targetSens, 
                                                    deltaTime * _lookAtTargetSens);
            }
            else
            {
                // Look-at mode: the target is first snapped to face the look-at transform so its
                // Euler angles give the wanted yaw and pitch. _newTargetAngle then eases toward
                // them, and the snapped rotation is overwritten below. The variable named sqrDist
                // holds the plain length.
                Vector3 dirToLookAt = _lookAtTrans.position - _headTrans.position;
                float sqrDist = dirToLookAt.magnitude;
                Vector3 normDirToLookAt = dirToLookAt / sqrDist;

                _targetTrans.forward = normDirToLookAt;
                _newTargetAngle.y = Mathf.LerpAngle(_newTargetAngle.y, _targetTrans.localEulerAngles.y,
                                                    deltaTime * _lookAtTargetSens);
                _newTargetAngle.x = Mathf.LerpAngle(_newTargetAngle.x, _targetTrans.localEulerAngles.x,
                                                    deltaTime * _lookAtTargetSens);
            }

            // Euler x comes back in 0..360, so values past 180 are shifted negative before
            // clamping. With the default limits of -10..80, 350 becomes -10 and is kept, while 340
            // becomes -20 and is clamped to -10.
            if (_newTargetAngle.x > 180f)
                _newTargetAngle.x -= 360f;

            _newTargetAngle.x = Mathf.Clamp(_newTargetAngle.x, _minLimit, _maxLimit);

            _targetTrans.localEulerAngles = _newTargetAngle;
            // With the default offset (0, 0, 10), the aim point lies 10 units from the head along
            // the view direction.
            _targetTrans.position = _targetTrans.localRotation * _targetOffset + _headTrans.position;

            targetPos = _targetTrans.position;
        }

        /// <summary>
        /// Both axes are clamped to -1..1. Each field of the out vector is written, which the out
        /// parameter requires.
        /// </summary>
        public void SetInputs(out Vector2 moveInput)
        {
            float v = Mathf.Clamp(CustomAxis.AllAxis[_moveVertInput].GetAxisValue(), -1f, 1f);

            moveInput.x = Mathf.Clamp(CustomAxis.AllAxis[_moveHorInput].GetAxisValue(), -1f, 1f);
            moveInput.y = v;
        }

        public void SetLookAtTarget(Transform lookAtTrans)
        {
            _lookAtTrans = lookAtTrans;
        }
    }
}
