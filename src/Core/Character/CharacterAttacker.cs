/*
 * Drives a humanoid's attack, use and pick-up animation and blends its hands toward IK targets.
 * Callers set inputs and hand targets through the public setters. Hand targets are stored in four
 * helper transforms parented to the spine bone, so the targets move with the torso. Each Update
 * samples the world pose of those helpers, and each OnAnimatorIK eases the hand weights toward
 * their targets and passes everything to a CharacterAttack. Private methods clear the attack, use
 * and pick-up flags and raise the matching UnityEvents.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Core.Character
{
    [RequireComponent(typeof(Animator))]
    public class CharacterAttacker : MonoBehaviour
    {
        #region READ ONLY FIELDS
        /// <summary>
        /// Rate at which hand IK weight approaches its target; multiplied by Time.deltaTime, it
        /// becomes the Lerp factor.
        /// </summary>
        const float _changeWeightSpeed = 3;
        #endregion

        #region EDITOR FIELDS
        public UnityEvent OnAttack;
        public UnityEvent OnUse;
        public UnityEvent OnPickUp;
        #endregion

        #region PRIVATE FIELDS
        Animator _anim;
        MoveStyleManager _moveStyleManager;
        CharacterAttack _attack;

        /// <summary>
        /// Written by the setters and sent to the Animator on the next OnAnimatorIK, not
        /// immediately.
        /// </summary>
        bool _isAttack;
        int _attackID;
        bool _isUse;
        int _useID;

        /// <summary>
        /// Helpers created in Awake under the spine bone; each one's local pose is a hand or
        /// elbow-hint target relative to the spine.
        /// </summary>
        Transform _rightHandDotTrans;
        Transform _leftHandDotTrans;
        Transform _rightHandHipDotTrans;
        Transform _leftHandHipDotTrans;

        /// <summary>
        /// Current weights follow the target weights set by SetHandPos, so IK fades in and out
        /// instead of snapping.
        /// </summary>
        float _rightHandWeight;
        float _leftHandWeight;
        float _targetRightHandWeight;
        float _targetLeftHandWeight;

        /// <summary>
        /// World-space poses sampled from the helpers in Update and used in OnAnimatorIK.
        /// </summary>
        Vector3 _rightHandPos;
        Vector3 _leftHandPos;

        Vector3 _rightHandRot;
        Vector3 _leftHandRot;

        Vector3 _rightHandHipPos;
        Vector3 _leftHandHipPos;

        #endregion

        private void Awake()
        {
            _anim = GetComponent<Animator>();
            // Fetched without a null check; SendEvent calls into it.
            _moveStyleManager = GetComponent<MoveStyleManager>();
            Transform spineTrans = _anim.GetBoneTransform(HumanBodyBones.Spine);
            _attack = new CharacterAttack(_anim);

            _rightHandDotTrans = new GameObject("RightHandDot").transform;
            _rightHandDotTrans.SetParent(spineTrans);
            _leftHandDotTrans = new GameObject("LeftHandDot").transform;
            _leftHandDotTrans.SetParent(spineTrans);
            _rightHandHipDotTrans = new GameObject("RightHandHipDot").transform;
            _rightHandHipDotTrans.SetParent(spineTrans);
            _leftHandHipDotTrans = new GameObject("LeftHandHipDot").transform;
            _leftHandHipDotTrans.SetParent(spineTrans);
        }

        public Transform GetRHDot()
        {
            return _rightHandDotTrans;
        }

        public Transform GetLHDot()
        {
            return _leftHandDotTrans;
        }

        public void SetAttackInputs(bool isAttack)
        {
            _isAttack = isAttack;
        }

        public void SetAttackID(int attackID)
        {
            _attackID = attackID;
        }

        public void SetUseInputs()
        {
            SetUseInputs(true);
        }

        public void SetUseInputs(bool isUse)
        {
            _isUse = isUse;
        }

        public void SetUseID(int useID)
        {
            _useID = useID;
        }

        /// <summary>
        /// Stores the target weight and writes the hand and elbow-hint targets into the helpers in
        /// spine-local space; OnAnimatorIK reaches the weight gradually.
        /// </summary>
        public void SetHandPos(Vector3 handPos, Vector3 handRot, Vector3 handHipPos, float weight, bool isRightHand)
        {
            if (isRightHand)
            {
                _targetRightHandWeight = weight;
                SetGoalPos(_rightHandDotTrans, handPos, handRot);
                SetHipPos(_rightHandHipDotTrans, handHipPos);
            }
            else
            {
                _targetLeftHandWeight = weight;
                SetGoalPos(_leftHandDotTrans, handPos, handRot);
                SetHipPos(_leftHandHipDotTrans, handHipPos);
            }
        }

        void SetGoalPos(Transform handDotTrans, Vector3 handPos, Vector3 handRot)
        {
            if (handDotTrans != null)
            {
                Vector3 lossySpineScale = _anim.GetBoneTransform(HumanBodyBones.Spine).lossyScale;

                // Dividing by the spine's world scale keeps handPos in world units. With a lossy
                // scale of 0.01, an offset of 0.3 becomes a local 30, which is 0.3 world units.
                // Only the x scale is used, so the spine's scale has to be uniform.
                handDotTrans.localPosition = handPos / lossySpineScale.x;
                handDotTrans.localEulerAngles = handRot;
            }
        }

        void SetHipPos(Transform handHipDotTrans, Vector3 hipPos)
        {
            if (handHipDotTrans != null)
            {
                Vector3 lossySpineScale = _anim.GetBoneTransform(HumanBodyBones.Spine).lossyScale;
                // Uses the same scale compensation as SetGoalPos, applied to the elbow-hint
                // helper.
                handHipDotTrans.localPosition = hipPos / lossySpineScale.x;;
            }
        }

        private void Update()
        {
            // While the Animator is disabled, sampling is skipped and the last sampled pose is
            // kept.
            if (_anim.enabled)
            {
                _rightHandPos = _rightHandDotTrans.position;
                _rightHandRot = _rightHandDotTrans.eulerAngles;
                _leftHandPos = _leftHandDotTrans.position;
                _leftHandRot = _leftHandDotTrans.eulerAngles;
                _rightHandHipPos = _rightHandHipDotTrans.position;
                _leftHandHipPos = _leftHandHipDotTrans.position;
            }
        }

        private void OnAnimatorIK()
        {
            // Frame-rate dependent approach. At 60 fps the factor is 3/60 = 0.05, so a weight of 0
            // aimed at 1 becomes 0.05, then 0.0975 on the next frame.
            float deltaWeight = Time.deltaTime * _changeWeightSpeed;
            _rightHandWeight = Mathf.Lerp(_rightHandWeight, _targetRightHandWeight, deltaWeight);
            _leftHandWeight = Mathf.Lerp(_leftHandWeight, _targetLeftHandWeight, deltaWeight);

            // All Animator writes happen here in the IK pass, so the IK calls inside SetHand take
            // effect and this frame's inputs are applied together.
            _attack.Using(_isUse, _useID);
            _attack.Attacking(_isAttack, _attackID);
            _attack.SetHand(_rightHandPos, _rightHandRot, _rightHandHipPos, _rightHandWeight, true);
            _attack.SetHand(_leftHandPos, _leftHandRot, _leftHandHipPos, _leftHandWeight, false);
        }

        /// <summary>
        /// Clears the attack input, raises OnAttack and switches the move style to run.
        /// </summary>
        private void SendEvent()
        {
            SetAttackInputs(false);
            OnAttack.Invoke();
            _moveStyleManager.SetStyleToRun();
        }

        /// <summary>
        /// Clears the use input and raises OnUse.
        /// </summary>
        private void UseEvent()
        {
            SetUseInputs(false);
            OnUse.Invoke();
        }

        public void GetImpact()
        {
            _attack.Impacting();
        }

        /// <summary>
        /// Sets PickUp; PickUp() later clears it again and raises OnPickUp.
        /// </summary>
        public void PickUpInteraction()
        {
            _anim.SetBool(AnimatorHashes.PickUp, true);
        }

        private void PickUp()
        {
            _anim.SetBool(AnimatorHashes.PickUp, false);
            OnPickUp.Invoke();
        }
    }
}
