/*
 * Drives a hostile animal that patrols and attacks the player through Wait, Walk, Attack and Dead
 * states. Start records the spawn position, caches path components and a child Animator, shares
 * the A* graph and player statically and takes the player's IDamageable. It then waits each frame
 * for the tutorial before building the machine and entering Walk. Update, once the tutorial is
 * complete and the machine exists, picks walk or run speed from the aggression flag, snaps to the
 * nearest graph node and ticks the states. Hits and noise make it aggressive; enabled instances
 * are listed in UnSafetyEnemyList and AutoHarvestObject.Inputs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using FSM;
using GALMEZA;
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using Core.Noize;
using Core.Character.InputSpace;
namespace Core.Character.AI
{
    [RequireComponent(typeof(Animator))]
    public class UnSafetyInput : AbstractNoizable, IAutoHarvestInput
    {
        public enum States
        {
            Wait,
            Walk,
            Attack,
            Dead,
        }

        /// <summary>
        /// GetRandomNavPoint rejects patrol points whose graph node lies below this height.
        /// </summary>
        [SerializeField]
        private float _waterHeight = 12.25f;
        [SerializeField]
        private float _walkSpeed;
        [SerializeField]
        private float _runSpeed;
        [SerializeField]
        private float _runKoef = 1f;
        [SerializeField]
        private float _walkKoef = 1f;
        /// <summary>
        /// Amount SendEvent passes to the player's IDamageable; SetDamage(float) replaces it.
        /// </summary>
        [SerializeField]
        private float _damage = 1f;
        /// <summary>
        /// Changes only the fallback that GetRandomNavPoint reports on rejection; sampling still
        /// centres on the current position.
        /// </summary>
        [SerializeField]
        private bool _patrolNearSpawn;


        [SerializeField]
        private AnimalUnsafetyWait _waitState;
        [SerializeField]
        private AnimalUnsafetyWalk _walkState;
        [SerializeField]
        private AnimalUnsafetyAttack _attackState;
        [SerializeField]
        private AnimalUnsafetyDead _deadState;

        /// <summary>
        /// Not serialized, so every instance starts calm; Listen and SetDamage() turn it on.
        /// </summary>
        private bool _isAgressive;
        private IDamageable _damageable;

        public bool IsAgressive { get { return _isAgressive; } }
        public IDamageable Damageable { get { return _damageable; } }

        private Transform _selfTrans;

        private Pathfinding.AIDestinationSetter _destinationSetter;
        private Pathfinding.AIPath _aiPath;
        private Animator _anim;

        private static AstarPath _aStarPath;
        private static Transform _targetTrans;

        /// <summary>
        /// Each enabled instance appears at most once, kept by OnEnable and OnDisable.
        /// </summary>
        public static List<UnSafetyInput> UnSafetyEnemyList = new List<UnSafetyInput>();

        private FiniteStateMachine<UnSafetyInput, States> FSM;

        private Vector3 _startPosition;

        IEnumerator Start()
        {
            _selfTrans = transform;
            _startPosition = transform.position;

            _destinationSetter = GetComponent<Pathfinding.AIDestinationSetter>();
            _aiPath = GetComponent<Pathfinding.AIPath>();
            _anim = GetComponentInChildren<Animator>(true);

            if (_aStarPath == null)
                _aStarPath = AstarPath.active;

            if (_targetTrans == null)
                _targetTrans = GameObject.FindGameObjectWithTag("Player").transform;

            // Searched in the player's children as well, so the damage target may be a component
            // on a child object of the player.
            _damageable = _targetTrans.GetComponentInChildren<IDamageable>();

            while (!SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<TutorialModule>().IsTutorialCompleted())
            {
                yield return null;
            }

            FSM = new FiniteStateMachine<UnSafetyInput, States>(this);

            FSM.RegisterState(_waitState);
            FSM.RegisterState(_walkState);
            FSM.RegisterState(_attackState);
            FSM.RegisterState(_deadState);

            // Patrolling starts in Walk rather than Wait.
            FSM.ChangeState(States.Walk);
        }

        /// <summary>
        /// Applies _damage to the player; _damageable is assigned in Start before the tutorial
        /// wait.
        /// </summary>
        public void SendEvent()
        {
            _damageable.Damage(_damage, gameObject);
        }

        public override void Listen()
        {
            SetAgressive(true);
        }

        public void SetAgressive(bool state)
        {
            _isAgressive = state;
        }

        public bool GetIsAgressive()
        {
            return _isAgressive;
        }

        public void SetDeadState()
        {
            FSM.ChangeState(States.Dead);
        }

        /// <summary>
        /// Hit reaction: plays IsHit and switches to run speed from the next Update; the float
        /// overload of the same name sets attack damage instead.
        /// </summary>
        public void SetDamage()
        {
            _anim.SetTrigger("IsHit");
            SetAgressive(true);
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
           // Skipped until shared logic exists, the tutorial is complete and Start has built the
           // machine.
           if(SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic != null 
            && SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<TutorialModule>().IsTutorialCompleted()
            && FSM != null)
            {
                _aiPath.maxSpeed = !_isAgressive ? _walkSpeed : _runSpeed;
                // Animator speed equals path speed times the walk or run factor: a walk speed of
                // 1.5 with _walkKoef 2 gives 3.
                _anim.SetFloat(AnimatorHashes.MoveSpeed, _aiPath.maxSpeed * (!_isAgressive ? _walkKoef : _runKoef));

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
        /// With _waterHeight 12.25, a sampled node at height 11 is rejected: the method returns
        /// false, and newRandomPos stays at the spawn point when _patrolNearSpawn is set, otherwise
        /// at the current position.
        /// </summary>
        public bool GetRandomNavPoint(float radius, out Vector3 newRandomPos)
        {
            newRandomPos = _patrolNearSpawn? _startPosition : _selfTrans.position;

            Vector3 randomPos = _selfTrans.position + Random.insideUnitSphere * radius;
            Vector3 point = _aStarPath.GetNearest(randomPos).position;

            if (point.y < _waterHeight)
            {
                return false;
            }

            newRandomPos = point;

            return true;
        }

        /// <summary>
        /// Inside minCathRadius, the player is found at any angle; otherwise the player must be
        /// inside maxCatchRadius and pass the view-angle check.
        /// </summary>
        public bool FindEnemy(float minCathRadius, float maxCatchRadius, float FOVAngle)
        {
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

        public void SetSpeeds(float walkSpeed, float runSpeed)
        {
            _walkSpeed = walkSpeed;
            _runSpeed = runSpeed;
        }

        public void SetDamage(float damage)
        {
            _damage = damage;
        }

        /// <summary>
        /// Harvest registration is unconditional, while the enemy list checks for presence first.
        /// </summary>
        public override void OnEnable()
        {
            base.OnEnable();

            AutoHarvestObject.Inputs.Add(this);

            if (!UnSafetyEnemyList.Contains(this))
                UnSafetyEnemyList.Add(this);
        }

        public override void OnDisable()
        {
            base.OnDisable();

            AutoHarvestObject.Inputs.Remove(this);

            if (UnSafetyEnemyList.Contains(this))
                UnSafetyEnemyList.Remove(this);
        }
    }
}
