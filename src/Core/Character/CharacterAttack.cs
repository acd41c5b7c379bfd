/*
 * Writes attack, use and impact parameters and hand IK goals to an Animator for CharacterAttacker.
 * The constructor checks once which optional parameters the controller has, and later calls skip
 * any that are missing. The IK setters only take effect when called during an OnAnimatorIK
 * callback, which is where CharacterAttacker calls SetHand.
 */
using System;
using UnityEngine;

namespace Core.Character
{
    [Serializable]
    public class CharacterAttack
    {
        Animator _anim;

        /// <summary>
        /// Cached once so that per-frame calls don't rescan the parameter list; a false flag turns
        /// the matching setter into a no-op.
        /// </summary>
        bool _containIsUse;
        bool _containUseID;
        bool _containRHWeight;
        bool _containLHWeight;

        public CharacterAttack(Animator anim)
        {
            _anim = anim;
            _containIsUse = AnimContainParam.ContainsParam(_anim, AnimatorHashes.IsUse);
            _containUseID = AnimContainParam.ContainsParam(_anim, AnimatorHashes.UseID);
            _containRHWeight = AnimContainParam.ContainsParam(_anim, AnimatorHashes.RHWeight);
            _containLHWeight = AnimContainParam.ContainsParam(_anim, AnimatorHashes.LHWeight);
        }

        public void Attacking(bool isAttack, float attackID)
        {
            // isAttack and AttackID are written without a presence check, so the controller is
            // expected to define both.
            _anim.SetBool(AnimatorHashes.isAttack, isAttack);
            _anim.SetFloat(AnimatorHashes.AttackID, attackID);
        }

        public void Using(bool isUse, int useID)
        {
            if (_containIsUse)
                _anim.SetBool(AnimatorHashes.IsUse, isUse);
            if (_containUseID)
                _anim.SetInteger(AnimatorHashes.UseID, useID);
        }

        public void Impacting()
        {
            _anim.SetTrigger(AnimatorHashes.Impact);
        }

        public void SetHand(Vector3 handPos, Vector3 handRot, Vector3 handHipPos, float handWeight, bool isRightHand)
        {
            // Both hand weight parameters must exist; if either one is missing, neither hand gets
            // IK.
            if (_containRHWeight && _containLHWeight)
            {
                // The RHWeight/LHWeight parameter lowers the IK weight. With RHWeight 0.25 and
                // handWeight 0.8 the goal weight is 0.75 × 0.8 = 0.6, and a parameter value of 1
                // turns IK fully off for that hand.
                float currentHandWeight = (1 - _anim.GetFloat(AnimatorHashes.RHWeight)) * handWeight;
                AvatarIKGoal goal = AvatarIKGoal.RightHand;
                AvatarIKHint hint = AvatarIKHint.RightElbow;

                if (!isRightHand)
                {
                    currentHandWeight = (1 - _anim.GetFloat(AnimatorHashes.LHWeight)) * handWeight;
                    goal = AvatarIKGoal.LeftHand;
                    hint = AvatarIKHint.LeftElbow;
                }

                _anim.SetIKPositionWeight(goal, currentHandWeight);
                _anim.SetIKPosition(goal, handPos);
                _anim.SetIKRotationWeight(goal, currentHandWeight);
                // handRot arrives as Euler angles in degrees and is converted to a rotation here.
                _anim.SetIKRotation(goal, Quaternion.Euler(handRot));
                _anim.SetIKHintPositionWeight(hint, currentHandWeight);
                // The elbow hint is placed at the hip-dot position, which sets the direction the
                // elbow bends.
                _anim.SetIKHintPosition(hint, handHipPos);
            }
        }
    }
}
