/*
 * Toggled by the aiming button. While active, it picks a damageable mob every frame and passes a
 * point on it to PlayerInput as the look-at target. The mob must be inside a view cone, within
 * _radius, and with no _borderLayers hit in between. When inactive, or when nothing qualifies, it
 * passes null, which returns PlayerInput to free mouse look. A single temporary transform, created
 * on enable and destroyed on disable, is reused as the target.
 */
using Core.Environments;
using GALMEZA;
using UnityEngine;

namespace Core.Character.InputSpace
{
    [RequireComponent(typeof(PlayerInput))]
    [RequireComponent(typeof(Animator))]
    public class PlayerTargetFinder : MonoBehaviour
    {
        [SerializeField] private LayerMask _enemyLayers;
        [SerializeField] private LayerMask _borderLayers;

        [SerializeField] private float _radius = 20f;
        [SerializeField] private float _inFOVAngle = 90f;
        [SerializeField] private string _targetTag = "Enemy";
        [SerializeField] private string _aimingButtonName = "Aiming";

        private bool _isActive;
        private Transform _headTrans;
        private Transform _currentTargetTrans;
        private Transform _tempTargetTrans;

        private PlayerInput _playerInput;
        
        public bool IsActive() => _isActive;
        public Transform GetTargetTrans() => _currentTargetTrans;

        private void OnEnable()
        {
            _tempTargetTrans = new GameObject("TargetFinderTempTarget").transform;
        }

        private void OnDisable()
        {
            if (_tempTargetTrans != null)
                Destroy(_tempTargetTrans.gameObject);
        }
        
        private void Start()
        {
            // The head bone comes from a humanoid Animator; the view-cone test and the raycast
            // start from it.
            _headTrans = GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Head);
            _playerInput = GetComponent<PlayerInput>();
        }

        private void Update()
        {
            // Each press flips the mode; holding the button does nothing more.
            if (CustomInput.CustomButton.AllButtons[_aimingButtonName].GetButtonDown())
                _isActive = !_isActive;

            // Cleared first so a target never carries over to a frame where none is found.
            _currentTargetTrans = null;

            if (_isActive)
                UpdateTarget();

            _playerInput.SetLookAtTarget(_currentTargetTrans);
        }

        private void UpdateTarget()
        {
            AbstractMob targetMonster = FindNearestMob();
            if (targetMonster != null)
                SetCurrentTarget(targetMonster.transform.position, targetMonster.IsHuman());
        }

        private void SetCurrentTarget(Vector3 position, bool isHuman)
        {
            // Aims 1.2 units above the mob's position for humans and 0.4 for others.
            _tempTargetTrans.position = position + Vector3.up * (isHuman == false ? 0.4f : 1.2f) ;            
            _currentTargetTrans = _tempTargetTrans;
        }

        /// <summary>
        /// Once an aggressive mob is chosen, later non-aggressive mobs are skipped. A nearer
        /// passive mob picked earlier still beats a farther aggressive one. With a passive mob at 5
        /// listed before an aggressive one at 10, the passive one is returned; listed the other way
        /// round, the aggressive one is. The variable named sqrDist holds plain distances.
        /// </summary>
        private AbstractMob FindNearestMob()
        {
            AbstractMob mobWithMinDist = null;
            bool isAggMobFounded = false;
            float sqrDist = float.PositiveInfinity;

            for (int i = 0; i < AbstractMob.AbstractMobs.Count; i++)
            {
                AbstractMob abstractMob = AbstractMob.AbstractMobs[i];
                bool isAbstractMobAggr = abstractMob.IsAgressive();
                if (isAggMobFounded == false || isAbstractMobAggr)
                {
                    float distance = float.MaxValue;
                    if ((abstractMob.CanBeDamaged())
                        && IsTargetNearerAndAvailable(abstractMob.transform.position, sqrDist, out distance))
                    {
                        isAggMobFounded = isAbstractMobAggr;
                        sqrDist = distance;
                        mobWithMinDist = abstractMob;
                    }
                }
            }

            return mobWithMinDist;
        }

        /// <summary>
        /// Measures from the head to one unit above position. Rejects a target that is outside
        /// _inFOVAngle, beyond _radius, not strictly nearer than distanceToNearer, or behind a hit
        /// on _borderLayers, with triggers ignored. distanceToTarget is 0 when the view-cone test
        /// fails.
        /// </summary>
        private bool IsTargetNearerAndAvailable(Vector3 position, float distanceToNearer, out float distanceToTarget)
        {
            Vector3 targetHeadPos = position + Vector3.up;

            if (InFOV.IsInFOVInAngles(_headTrans.position, _headTrans.forward, targetHeadPos, _inFOVAngle) == false)
            {
                distanceToTarget = 0f;
                return false;
            }

            Vector3 dirToTarget = targetHeadPos - _headTrans.position;
            distanceToTarget = dirToTarget.magnitude;

            if (distanceToTarget > _radius)
                return false;

            if (distanceToTarget >= distanceToNearer)
                return false;

            Vector3 normDirToTarget = dirToTarget / distanceToTarget;
            Ray ray = new Ray(_headTrans.position, normDirToTarget);
            RaycastHit hit = new RaycastHit();

            if (Physics.Raycast(ray, out hit, distanceToTarget, _borderLayers, QueryTriggerInteraction.Ignore))
                return false;

            distanceToNearer = distanceToTarget;
            return true;
        }
    }
}
