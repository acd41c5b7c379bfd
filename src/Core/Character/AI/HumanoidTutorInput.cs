/*
 * Drives a tutorial enemy that walks to the player and attacks through a two-state machine. Start
 * caches components, polls each frame first for the player and then for the A* graph, registers
 * MoveToPlayer and AttackPlayer, enters MoveToPlayer and fixes both path and animation speed at
 * 2.5. Update does nothing until IsActive is set; once active, it snaps the body to the nearest
 * graph node and ticks the machine.
 */
using UnityEngine;
using System.Collections;
using FSM;
using Tutorial;
namespace Core.Character.AI
{
    [RequireComponent(typeof(CharacterMover))]
    [RequireComponent(typeof(CharacterAttacker))]
    [RequireComponent(typeof(MoveStyleManager))]
    [RequireComponent(typeof(Animator))]
    public class HumanoidTutorInput : MonoBehaviour
    {
        public enum States
        {
            MoveToPlayer,
            AttackPlayer,
        }

        /// <summary>
        /// Public switch; while false, Update neither snaps position nor runs the state machine.
        /// </summary>
        public bool IsActive;

        FiniteStateMachine<HumanoidTutorInput, States> FSM;

        private Transform _selfTrans;
        private CharacterMover _charMover;
        private CharacterAttacker _charAttacker;
        private MoveStyleManager _moveStyleManager;
        private Animator _anim;

        /// <summary>
        /// Static, so once a graph is found, every instance reuses it.
        /// </summary>
        private static AstarPath _aStarPath;

        private Transform _playerTrans;

        private Pathfinding.AIDestinationSetter _destinationSetter;
        private Pathfinding.AIPath _aiPath;
       

        /// <summary>
        /// Hits the player for a fixed 8 damage while the path follower is enabled, with no
        /// destination check and no impact sound.
        /// </summary>
        private void MobAttackEvent()
        {
            if (!_aiPath.enabled)
                return;

            Transform target = _playerTrans;

            if (target == null)
            {
                return;
            }

            var damageable = target.GetComponent<IDamageable>();
            if (damageable != null)
            {
                float damage = 8;

                damageable.Damage(damage, gameObject);


                Debug.Log("TutorMob attack");
                DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform("Hit_Universal", transform);

            }
        }

        IEnumerator Start()
        {
            _selfTrans = transform;
            _charMover = GetComponent<CharacterMover>();
            _charAttacker = GetComponent<CharacterAttacker>();
            _moveStyleManager = GetComponent<MoveStyleManager>();
            _anim = GetComponent<Animator>();

            _destinationSetter = GetComponent<Pathfinding.AIDestinationSetter>();
            _aiPath = GetComponent<Pathfinding.AIPath>();

            // Keeps looking for the player each frame. FindGameObjectWithTag returns null if no
            // object has the tag, so the search repeats on the next frame in that case.
            while (_playerTrans == null)
            {
                GameObject player = GameObject.FindGameObjectWithTag("Player");
                if (player != null)
                    _playerTrans = player.transform;
                yield return null;
            }

            // The graph is polled only after the player is found, so together the two waits can
            // span several frames.
            while (_aStarPath == null)
            {
                _aStarPath = AstarPath.active;
                yield return null;
            }

            // ChangeState forwards to this machine, so it can be used only from this point on.
            FSM = new FiniteStateMachine<HumanoidTutorInput, States>(this);

            FSM.RegisterState(new MoveToPlayer());
            FSM.RegisterState(new AttackPlayer());

            ChangeState(States.MoveToPlayer);

            // The animator and the path follower get the same value.
            _anim.SetFloat(AnimatorHashes.MoveSpeed, 2.5f);
            _aiPath.maxSpeed = 2.5f;
        }

        public Transform GetSelfTrans()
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

        public Pathfinding.AIPath GetAIPath()
        {
            return _aiPath;
        }

        public Pathfinding.AIDestinationSetter GetDestSetter()
        {
            return _destinationSetter;
        }

        public MoveStyleManager GetMoveStyleManager()
        {
            return _moveStyleManager;
        }

        public Transform GetPlayerTrans()
        {
            return _playerTrans;
        }

        private void Update()
        {
            if (!IsActive)
            {
                return;
            }

            // Both checks matter when IsActive is set before Start finishes: the graph and the
            // machine are still null then, and the frame does nothing.
            if (_aStarPath != null)
            {
                Vector3 nearestPos = _aStarPath.GetNearest(_selfTrans.position).position;
                transform.position = nearestPos;
            }

            if (FSM != null)
                FSM.Update();
        }

        public void ChangeState(States newState)
        {
            FSM.ChangeState(newState);
        }
    }
}
