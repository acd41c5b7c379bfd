/*
 * Drives a passive animal through Wait, Walk, Flee and Dead states. Start caches its path
 * components and a child Animator, takes the current A* graph and the player once, then waits each
 * frame for the tutorial to finish before building the machine in Wait. Update runs only when
 * shared logic exists, the tutorial is complete and the machine is built. It sets walk or run
 * speed depending on whether the animal is fleeing, snaps it to the nearest graph node and ticks
 * the states. Being hit or hearing noise sets the flee flag, which GetFleed exposes.
 */
using UnityEngine;
using System.Collections;
using FSM;
using GALMEZA;
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using Core.Noize;
namespace Core.Character.AI
{
    [RequireComponent(typeof(Animator))]
    public class SafetyInput : AbstractNoizable
    {
        public enum States
        {
            Wait,
            Walk,
            Flee,
            Dead,
        }

        /// <summary>
        /// Selects run speed and the run animation factor in Update; set by SetDamage, Listen and
        /// SetFleed.
        /// </summary>
        private bool _isFleed;

        private Transform _selfTrans;

        private Pathfinding.AIDestinationSetter _destinationSetter;
        private Pathfinding.AIPath _aiPath;
        private Animator _anim;

        /// <summary>
        /// Static: the first instance to start looks up the graph and player, and the others share
        /// them; the graph is read once here, without waiting for it.
        /// </summary>
        private static AstarPath _aStarPath;
        private static Transform _targetTrans;
        [SerializeField]
        private bool _fearless;
        [SerializeField]
        private float _runKoef = 1f;
        [SerializeField]
        private float _walkKoef = 1f;

        [SerializeField]
        private AnimalSafetyWait _waitState = new AnimalSafetyWait();
        [SerializeField]
        private AnimalSafetyWalk _walkState = new AnimalSafetyWalk();
        [SerializeField]
        private AnimalSafetyFlee _fleeState = new AnimalSafetyFlee();
        [SerializeField]
        private AnimalSafetyDead _deadState = new AnimalSafetyDead();

        /// <summary>
        /// Serialized defaults that SetSpeeds can replace at runtime.
        /// </summary>
        [SerializeField]
        private float _walkSpeed;
        [SerializeField]
        private float _runSpeed;

        private FiniteStateMachine<SafetyInput, States> FSM;

        IEnumerator Start()
        {
            _selfTrans = transform;


            _destinationSetter = GetComponent<Pathfinding.AIDestinationSetter>();
            _aiPath = GetComponent<Pathfinding.AIPath>();
            // Includes inactive children, so the Animator may sit on a disabled child object.
            _anim = GetComponentInChildren<Animator>(true);

            if (_aStarPath == null)
                _aStarPath = AstarPath.active;

            if (_targetTrans == null)
                _targetTrans = GameObject.FindGameObjectWithTag("Player").transform;
            
            // Polled every frame; ChangeState ignores calls until the machine exists.
            while (!SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<TutorialModule>().IsTutorialCompleted())
            {
                yield return null;
            }

            FSM = new FiniteStateMachine<SafetyInput, States>(this);

            FSM.RegisterState(_waitState);
            FSM.RegisterState(_walkState);
            FSM.RegisterState(_fleeState);
            FSM.RegisterState(_deadState);

            FSM.ChangeState(_waitState.StateID);
        }
        public void SetFleed(bool state)
        {
            _isFleed = state;
        }

        public bool GetFleed()
        {
            return _isFleed;
        }

        /// <summary>
        /// Unlike ChangeState, this calls the machine without a null check, so it needs Start to
        /// have finished.
        /// </summary>
        public void SetDeadState()
        {
            FSM.ChangeState(_deadState.StateID);
        }

        /// <summary>
        /// Plays the hit reaction and switches to flee speed from the next Update.
        /// </summary>
        public void SetDamage()
        {
            _anim.SetTrigger("IsHit");
            SetFleed(true);
        }

        public void ChangeState(States newState)
        {
            if (FSM != null)
            {
                FSM.ChangeState(newState);
            }
        }

        private void Update()
        {
            // Reads the tutorial module every frame; all movement and state logic waits until it
            // reports completion and the machine is built.
            if(SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic != null
            && SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<TutorialModule>().IsTutorialCompleted()
            && FSM != null)
            {
                _aiPath.maxSpeed = !_isFleed ? _walkSpeed : _runSpeed;
                // Animator speed is path speed times the matching factor: a run speed of 6 with
                // _runKoef 0.5 gives 3.
                _anim.SetFloat(AnimatorHashes.MoveSpeed, _aiPath.maxSpeed * (!_isFleed ? _walkKoef : _runKoef));

                _selfTrans.position = _aStarPath.GetNearest(_selfTrans.position).position;

                FSM.Update();
            }
        }

        public Transform GetSelfTransform()
        {
            return _selfTrans;
        }

        public Pathfinding.AIPath GetAIPath()
        {
            return _aiPath;
        }

        public Pathfinding.AIDestinationSetter GetDestSetter()
        {
            return _destinationSetter;
        }

        public Animator GetAnimator()
        {
            return _anim;
        }

        public Transform GetTargetTransform()
        {
            return _targetTrans;
        }

        /// <summary>
        /// Snaps a random point within the radius to the nearest graph node and always returns
        /// true, with no water-height check.
        /// </summary>
        public bool GetRandomNavPoint(float radius, out Vector3 newRandomPos)
        {
            newRandomPos = _selfTrans.position;

            Vector3 randomPos = _selfTrans.position + Random.insideUnitSphere * radius;
            Pathfinding.NNInfo info = _aStarPath.GetNearest(randomPos);

                newRandomPos = info.position;


                return true;
        }

        /// <summary>
        /// Inside the minimum radius, detects the player at any angle; otherwise the player must be
        /// within the maximum radius and the view angle.
        /// </summary>
        public bool FindEnemy(float minCathRadius, float maxCatchRadius, float FOVAngle)
        {
            if (_fearless)
            {
                return false;
            }

            float sqrDist = Vector3.SqrMagnitude(_targetTrans.position - _selfTrans.position);

            if (sqrDist < minCathRadius * minCathRadius)
            {
                return true;
            }

            bool distanceResult = sqrDist < maxCatchRadius * maxCatchRadius;
            bool angleResult = InFOV.IsInFOVInAngles(_selfTrans, _targetTrans, FOVAngle);

            if (distanceResult && angleResult)
            {
                return true;
            }

            return false;
        }

        public override void Listen()
        {
            SetFleed(true);
        }

        public void SetSpeeds(float walkSpeed, float runSpeed)
        {
            _walkSpeed = walkSpeed;
            _runSpeed = runSpeed;
        }
    }
}
