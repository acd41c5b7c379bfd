/*
 * Turns movement inputs into animator parameters, look-at IK and body yaw for one humanoid. Move
 * damps Vertical, Horizontal and the optional State toward the inputs, then sets the look-at
 * target. Rot then turns the body. While moving or in simple-rotation mode, it eases toward the
 * target's yaw. When standing still, it holds yaw until the target is more than RotationLuft
 * degrees away, then drives the animator's IsRot flag until the remaining angle is small.
 */
using System;
using UnityEngine;

namespace Core.Character
{
    [Serializable]
    public class CharacterMoving
    {

        Moving _movingParams;
        Animator _anim;
        MoveStats _moveStats;

        /// <summary>
        /// Latched on when a standing turn starts, and cleared once the remaining yaw falls within
        /// the per-frame threshold.
        /// </summary>
        bool _isRotation;

        bool _containState;
        bool _containRot;
        bool _containIsRot;

        public MoveStats CurrentMoveStats => _moveStats;

        public CharacterMoving(Animator anim, MoveStats moveStats, Moving movingParams)
        {
            _anim = anim;
            _moveStats = moveStats;
            _movingParams = movingParams;

            _containState = AnimContainParam.ContainsParam(_anim, AnimatorHashes.State);
            _containRot = AnimContainParam.ContainsParam(_anim, AnimatorHashes.Rot);
            _containIsRot = AnimContainParam.ContainsParam(_anim, AnimatorHashes.isRot);
        }

        /// <summary>
        /// Changes the position and direction of the look of the character in world space.
        /// </summary>
        public void Move(Transform bodyTrans, Vector3 targetTransPos, Vector2 moveAxis, float state, bool isSimpleRot, float deltaTime)
        {
            // A higher AnimSens gives a shorter damp time; the default of 7 gives about 0.14 s.
            float _damp = 1f / _moveStats.AnimSens;
            _anim.SetFloat(_movingParams.Vertical, moveAxis.y, _damp, deltaTime);
            _anim.SetFloat(_movingParams.Horizontal, moveAxis.x, _damp, deltaTime);

            if (_containState)
                _anim.SetFloat(_movingParams.State, state, _damp, deltaTime);

            _anim.SetLookAtWeight(_moveStats.IKWeight, _moveStats.IKBodyWeight,
                _moveStats.IKHeadWeight, _moveStats.IKEyesWeight, _moveStats.IKClamp);

            _anim.SetLookAtPosition(targetTransPos);

            // Turn-in-place mode applies only when simple rotation is off and both axes are zero
            // within Epsilon.
            bool isRot = !isSimpleRot && Mathf.Abs(moveAxis.x) < Mathf.Epsilon && Mathf.Abs(moveAxis.y) < Mathf.Epsilon;
            Rot(bodyTrans, targetTransPos, isRot, deltaTime);
        }

        void Rot(Transform bodyTrans, Vector3 targetTransPos, bool isRot, float deltaTime)
        {
            Vector3 startRotation = bodyTrans.eulerAngles;
            // LookAt is used only to find the target's yaw; the earlier angles are restored below
            // with only the yaw changed.
            bodyTrans.LookAt(targetTransPos);
            // Positive when the target's yaw is smaller than the body's; for example, a body at 90
            // and a target at 60 give 30.
            float angleY = Mathf.DeltaAngle(bodyTrans.eulerAngles.y, startRotation.y);

            if (_containRot)
                _anim.SetFloat(_movingParams.Rot, (angleY < 0 ? 1 : -1), 1 / _moveStats.AnimSens, deltaTime);

            angleY = Mathf.Abs(angleY);
            deltaTime *= _moveStats.AnimSens;

            if (!isRot)
            {
                // With AnimSens 7 and deltaTime 0.02, the body covers 14% of the remaining yaw
                // this frame.
                startRotation.y = Mathf.LerpAngle(startRotation.y, bodyTrans.eulerAngles.y, deltaTime);
            }
            else if (angleY > _moveStats.RotationLuft)
            {
                _isRotation = true;
            }

            // Pitch and roll from before LookAt are restored, so only yaw is applied.
            bodyTrans.eulerAngles = startRotation;

            if (_isRotation)
            {
                // The turn ends once the remaining angle in radians is within the scaled
                // deltaTime, for example 7 × 0.02 = 0.14 rad, about 8 degrees. While moving, isRot
                // is already false, so IsRot is also written false here.
                if (angleY * Mathf.Deg2Rad <= deltaTime) _isRotation = isRot = false;
                if (_containIsRot) _anim.SetBool(_movingParams.IsRot, isRot);
            }
        }
    }
}
