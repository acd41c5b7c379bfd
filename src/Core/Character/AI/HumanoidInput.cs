/*
 * Drives a pathfinding humanoid enemy through a state machine whose states call back into it
 * through its getters. Start waits for the tutorial to finish and for the A* graph, then finds the
 * player, registers the four serialized states and enters Idle. Each frame, Update activates the
 * mob only when the player is within _activateDistance or the mob is aggressive. While active it
 * sets path and animator speed from the walk or run values, snaps the body onto the nearest graph
 * node and ticks the machine. The player transform and graph are static and shared by every
 * instance, and enabled instances are listed in HumanoidEnemyList and AutoHarvestObject.Inputs.
 */
using UnityEngine;
using System.Collections;
using System;
using FSM;
using GALMEZA;
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using DarkTonic.MasterAudio;
using Core.Noize;
using System.Collections.Generic;
using Core.Character.InputSpace;
using Core.Environments;
using Core.Audio;
namespace Core.Character.AI
{
    [RequireComponent(typeof(CharacterMover))]
    [RequireComponent(typeof(CharacterAttacker))]
    public class HumanoidInput : AbstractNoizable, IAutoHarvestInput
    {
        public enum States
        {
            Idle,
            Walk,
            Attack,
            Dead,
        }

        private Transform _selfTrans;

        private CharacterMover _charMover;
        private CharacterAttacker _charAttacker;
        private Animator _anim;
        private MoveStyleManager _moveStyleManager;

        /// <summary>
        /// Static, so the first instance to reach Start finds the player by tag and every later
        /// instance reuses it.
        /// </summary>
        private static Transform _targetTrans;

        /// <summary>
        /// Shared graph reference; Update and GetRandomNavPoint query it for nearest nodes.
        /// </summary>
        private static AstarPath _aStarPath;

        /// <summary>
        /// Compared squared in Update, so the default 50 means a squared distance under 2500.
        /// </summary>
        [SerializeField]
        private float _activateDistance = 50f;
        /// <summary>
        /// Run and walk factors scale AIPath.maxSpeed into the animator MoveSpeed value: a walk
        /// speed of 2 with _walkKoef 1.5 sends 3 to the animator.
        /// </summary>
        [SerializeField]
        private float _runKoef = 1f;
        [SerializeField]
        private float _walkKoef = 1f;
        /// <summary>
        /// Serialized state instances so their tuning is edited in the Inspector; Start registers
        /// all four with the machine.
        /// </summary>
        [SerializeField]
        private IdleState _idleState = new IdleState();
        [SerializeField]
        private WaitState _waitState = new WaitState();
        [SerializeField]
        private AttackState _attackState = new AttackState();
        [SerializeField]
        private DeadState _deadState = new DeadState();

        /// <summary>
        /// GetRandomNavPoint rejects nav points whose height is below this.
        /// </summary>
        [SerializeField]
        private float _waterHeight;

        /// <summary>
        /// Aggression keeps the mob active at any distance, selects run speed and sends IdleState
        /// straight to Attack; Listen and SetAgression turn it on.
        /// </summary>
        [SerializeField]
        private bool _isAgressive;
        public bool IsAgressive { get { return _isAgressive; } }

        private Pathfinding.AIDestinationSetter _destinationSetter;
        private Pathfinding.AIPath _aiPath;

        private float _walkSpeed;
        private float _runSpeed;

        /// <summary>
        /// Holds each enabled instance at most once, maintained by OnEnable and OnDisable.
        /// </summary>
        public static List<HumanoidInput> HumanoidEnemyList = new List<HumanoidInput>();

        /// <summary>
        /// Stays null until Start has finished both waits, which is why Update checks it before
        /// ticking.
        /// </summary>
        FiniteStateMachine<HumanoidInput, States> FSM;

        private Vector3 _oldPos;
        private Vector3 _localSpeed;


        /// <summary>
        /// Deals damage to the player only while the path follower is enabled and has a destination
        /// target. Damage defaults to 8; an IslandMob component replaces it, and an AggroIslandMob
        /// replaces it again, so the latter wins if both are present.
        /// </summary>
        private void MobAttackEvent()
        {
            if (!_aiPath.enabled || _destinationSetter.target == null)
                return;

            Transform target = GetTargetTransform();

            if (target == null)
            {
                return;
            }

            var damageable = target.GetComponent<IDamageable>();
            if (damageable != null)
            {
                float damage = 8;

                IslandMob _islandMob = GetSelfTransform().GetComponent<IslandMob>();
                if(_islandMob != null)
                {
                    damage = _islandMob.DamageOfMob;
                    Debug.Log("Mob attack");
                }

                AggroIslandMob aggroMob = transform.GetComponent<AggroIslandMob>();
                if (aggroMob != null)
                {
                    damage = aggroMob.DamageOfMob;
                    Debug.Log("AggroMob attack");
                }



                damageable.Damage(damage, gameObject);
                // Plays the shared hit sound and then this object's own impact sound, if it has
                // one.
                MasterAudio.PlaySound3DAtTransform("Hit_Universal", transform);
                ImpactSound(transform, SoundType.Hited);
            }
        }

        /// <summary>
        /// Plays the given sound type through this object's IImpactSound, doing nothing when there
        /// is none.
        /// </summary>
        private void ImpactSound(Transform hit, SoundType soundType)
        {
            var impactSound = transform.GetComponent<IImpactSound>();
            if (impactSound == null)
            {
                return;
            }

            impactSound.PlaySingle(soundType);
        }

        /// <summary>
        /// Critical hits are allowed only while the mob is not aggressive.
        /// </summary>
        public bool GetCanCrititcal()
        {
            return !_isAgressive;
        }

        /// <summary>
        /// Supplies the walk and run speeds that Update reads; these fields are not serialized, so
        /// until this is called both are zero and the mob stays still even when active.
        /// </summary>
        public void SetSpeeds(float walkSpeed, float runSpeed)
        {
            _walkSpeed = walkSpeed;
            _runSpeed = runSpeed;
        }

        void Awake()
        {
            _selfTrans = transform;
            _charMover = GetComponent<CharacterMover>();
            _charAttacker = GetComponent<CharacterAttacker>();
            _anim = GetComponent<Animator>();
            _moveStyleManager = GetComponent<MoveStyleManager>();
        }

        public Pathfinding.AIPath GetAIPath()
        {
            return _aiPath;
        }

        public Pathfinding.AIDestinationSetter GetDestSetter()
        {
            return _destinationSetter;
        }

        IEnumerator Start()
        {
            // Polls once a second until the tutorial module reports completion; nothing below runs
            // meanwhile, and Update returns early because _aiPath is still null.
            while (!SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<TutorialModule>().IsTutorialCompleted())
            {
                yield return new WaitForSeconds(1f);
            }

            _selfTrans.up = Vector3.up;

            _destinationSetter = GetComponent<Pathfinding.AIDestinationSetter>();
            _aiPath = GetComponent<Pathfinding.AIPath>();

            // Waits frame by frame for the A* graph; the field is static, so once one instance has
            // set it, later instances skip the loop.
            while (_aStarPath == null)
            {
                _aStarPath = AstarPath.active;
                yield return null;
            }

            if (_targetTrans == null)
                _targetTrans = GameObject.FindGameObjectWithTag("Player").transform;

            // The machine is built only after both waits, and Idle is entered only once all four
            // states are registered.
            FSM = new FiniteStateMachine<HumanoidInput, States>(this);

            FSM.RegisterState(_idleState);
            FSM.RegisterState(_waitState);
            FSM.RegisterState(_attackState);
            FSM.RegisterState(_deadState);

            FSM.ChangeState(_idleState.StateID);
        }

        public void SetDeadState()
        {
            FSM.ChangeState(_deadState.StateID);
        }

        public void ChangeState(States newState)
        {
            FSM.ChangeState(newState);
        }

        private void Update()
        {
            if(_aiPath == null)
            {
                return;
            }

            // Converts the world-space displacement since the last frame into local axes and
            // divides by frame time: moving 0.1 units forward in a 0.02 s frame gives a local z
            // speed of 5.
            _localSpeed = _selfTrans.InverseTransformDirection(_selfTrans.position - _oldPos) / Time.deltaTime;
            _oldPos = _selfTrans.position;


            if (_targetTrans == null)
                return;

            // Active when the squared distance is under the squared threshold or the mob is
            // aggressive; for example, at 40 units with the default 50, 1600 < 2500.
            bool activateToggle = Vector3.SqrMagnitude(_selfTrans.position - _targetTrans.position) < _activateDistance * _activateDistance ||
                _isAgressive;

            _anim.enabled = activateToggle;
            // Inactive mobs have animation off and zero path speed, and their state machine is not
            // ticked.
            if (!activateToggle)
            {
                _aiPath.maxSpeed = 0;
                return;
            }
            _anim.enabled = true;

            // Walk speed when calm and run speed when aggressive; the animator value scales that
            // by the matching factor.
            _aiPath.maxSpeed = !_isAgressive ? _walkSpeed : _runSpeed;
            _anim.SetFloat(AnimatorHashes.MoveSpeed, _aiPath.maxSpeed * (!_isAgressive ? _walkKoef : _runKoef));

            // Places the body on the nearest graph node every frame, before the state logic runs.
            Vector3 nearestPos = _aStarPath.GetNearest(_selfTrans.position).position;
            _selfTrans.position = nearestPos;

            if (FSM != null)
                FSM.Update();
        }

        public Transform GetSelfTransform()
        {
            return _selfTrans;
        }

        public CharacterMover GetCharacterMover()
        {
            return _charMover;
        }

        public CharacterAttacker GetCharacterAttacker()
        {
            return _charAttacker;
        }

        public Transform GetTargetTransform()
        {
            return _targetTrans;
        }

        public Animator GetAnim()
        {
            return _anim;
        }

        public MoveStyleManager GetMoveStyleManager()
        {
            return _moveStyleManager;
        }

        public void SetAgression(bool state)
        {
            _isAgressive = state;
        }

        public bool GetIsAgressive()
        {
            return _isAgressive;
        }

        /// <summary>
        /// Samples a point inside a sphere of the given radius around the mob and snaps it to the
        /// nearest graph node. If that node lies below _waterHeight, returns false and leaves
        /// newRandomPos at the current position.
        /// </summary>
        public bool GetRandomNavPoint(float radius, out Vector3 newRandomPos)
        {
            newRandomPos = _selfTrans.position;

            Vector3 randomPos = _selfTrans.position + UnityEngine.Random.insideUnitSphere * radius;
            Vector3 point = _aStarPath.GetNearest(randomPos).position;

            if (point.y < _waterHeight)
            {
                return false;
            }

            newRandomPos = point;

            return true;
        }

        /// <summary>
        /// Catches the player at any angle inside minCathRadius; beyond that, the player must be
        /// inside maxCatchRadius and also pass the FOV check. With radii 0.5 and 12, a player 0.4
        /// away is found even behind the mob, one 8 away only inside the view angle, and one 15
        /// away never.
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

        /// <summary>
        /// Noise response: makes the mob aggressive, which Update treats as always active and
        /// IdleState as a reason to attack.
        /// </summary>
        public override void Listen()
        {
            SetAgression(true);
        }

        /// <summary>
        /// Adds to the harvest inputs unconditionally but to HumanoidEnemyList only if absent, so
        /// the enemy list holds no duplicates.
        /// </summary>
        public override void OnEnable()
        {
            base.OnEnable();

            AutoHarvestObject.Inputs.Add(this);

            if (!HumanoidEnemyList.Contains(this))
                HumanoidEnemyList.Add(this);
        }

        public override void OnDisable()
        {
            base.OnDisable();

            AutoHarvestObject.Inputs.Remove(this);

            if (HumanoidEnemyList.Contains(this))
                HumanoidEnemyList.Remove(this);
        }

        /// <summary>
        /// Last value computed by Update, in local units per second.
        /// </summary>
        public Vector3 GetLocalSpeed()
        {
            return _localSpeed;
        }
    }
}
