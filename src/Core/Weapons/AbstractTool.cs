/*
 * Base for hand-held tools and weapons that connects a tool's Use and Attack to the attack and use
 * events of the character carrying it. On enable it looks up the animator, the aiming transform
 * and the attacker component. For the player these come from the first-person root; for an enemy
 * they come from its parents. The lookup stops silently if any of them is missing. On disable it
 * unsubscribes and drops those references. For the player, damage, crit multiplier and range come
 * from the equipped weapon info in EquipmentModule. The public OnAttack and OnUse events report
 * attacks and uses back to that module, with a durability cost for uses.
 */
using System;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using Core.Character;
using Core.Character.FirstPersonHands;
using Core.Environments;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using UnityEngine.Events;

namespace Core.Weapons
{
    public abstract class AbstractTool : MonoBehaviour
    {

        [SerializeField] protected HumanBodyBones _mainHand;
        /// <summary>
        /// Inclusive bounds: SetNewAttackID adds 1 to the max because integer Random.Range excludes
        /// its upper bound, so min 2 and max 4 can pick 2, 3 or 4.
        /// </summary>
        [SerializeField] protected int _attackID_min;
        [SerializeField] protected int _attackID_max;
        [SerializeField] protected int _useID;
        [SerializeField] protected float _weight = 1;

        [Header("Pos and rot in hand")]
        [SerializeField] protected Vector3 _toolPos;
        [SerializeField] protected Vector3 _toolRot;

        protected Animator _anim;
        protected Transform _headTrans;
        protected CharacterMover _charMover;
        protected CharacterAttacker _charAttacker;
        protected FPCharacterAttacker _fpCharacterAttacker;
        protected UnityEvent _onAttack;
        public AttackEvent OnAttack;
        protected UnityEvent _onUse;
        public InteractEvent OnUse;
        public bool IsPlayer;
        /// <summary>
        /// -1 means no override; MeleeWeapon falls back to its own stats when a value is not above
        /// zero.
        /// </summary>
        public float OverridedDamage = -1;
        public float OverridedGain = -1;
        public float OverridedRange = -1;

        private EquipmentModule _equipModule;
        /// <summary>
        /// Awake runs before OnEnable, so _equipModule is set before PlayerEnable subscribes the
        /// handlers that use it. An enemy only takes its damage from the parent IslandMob.
        /// </summary>
        void Awake()
        {
            if (IsPlayer)
            {
                _equipModule = UnitySharedLogic.Instance.SharedLogic.Get<EquipmentModule>();
                var info = _equipModule.GetWeaponInfo();
                OverridedDamage = info.Damage;
                OverridedGain = info.CritMultiplier;
                OverridedRange = info.Range;
            }
            else
            {
                var mob = GetComponentInParent<IslandMob>();
                if (mob != null)
                {
                    OverridedDamage = mob.DamageOfMob;
                }
            }
        }

        public virtual void OnEnable()
        {
            if (IsPlayer)
            {
                PlayerEnable();

            }
            else
            {
                EnemyEnable();
            }
        }

        private void PlayerEnable()
        {
            _anim = transform.root.GetComponent<Animator>();

            if (_anim == null)
            {
                return;
            }

            _headTrans = transform.root.GetComponent<FirstPersonControl>().CameraParent;

            if (_headTrans == null)
            {
                return;
            }

            _fpCharacterAttacker = transform.root.GetComponent<FPCharacterAttacker>();

            if (_fpCharacterAttacker == null)
            {
                return;
            }

            // The player's handlers are subscribed only when both attacker events exist. OnAttack
            // and OnUse are used without a null check, so they must already be assigned.
            _onAttack = _fpCharacterAttacker.OnAttack;

            if (_onAttack != null)
            {
                _onUse = _fpCharacterAttacker.OnUse;

                if (_onUse != null)
                {
                    OnAttack.AddListener(CallAttackToSl);
                    OnUse.AddListener(CallInteractToSl);
                    _onUse.AddListener(Use);
                    _onAttack.AddListener(Attack);
                    SetNewAttackID();
                    SetNewUseID();
                }
            }
        }

        private void EnemyEnable()
        {
            _anim = GetComponentInParent<Animator>();

            if (_anim == null)
            {
                return;
            }

            // Enemies aim from the humanoid head bone, while the player aims from the camera
            // parent.
            _headTrans = _anim.GetBoneTransform(HumanBodyBones.Head);

            if (_headTrans == null)
            {
                return;
            }

            _charMover = GetComponentInParent<CharacterMover>();

            if (_charMover == null)
            {
                return;
            }

            _charAttacker = GetComponentInParent<CharacterAttacker>();

            if (_charAttacker == null)
            {
                return;
            }

            _onAttack = _charAttacker.OnAttack;

            if (_onAttack == null)
            {
                return;
            }

            _onUse = _charAttacker.OnUse;

            if (_onUse != null)
            {
                if (IsPlayer)
                {
                    OnAttack.AddListener(CallAttackToSl);
                    OnUse.AddListener(CallInteractToSl);
                }

                _onUse.AddListener(Use);
                _onAttack.AddListener(Attack);
                SetNewAttackID();
                // Only enemy tools apply the configured hand offset; the player's tool keeps its
                // own transform.
                transform.localPosition = _toolPos;
                transform.localEulerAngles = _toolRot;
            }
        }

        private void CallInteractToSl(GameObject arg0)
        {
            _equipModule.ProceedInteract(GetDurabilityCost(arg0));
        }

        private int GetDurabilityCost(GameObject obj)
        {
            var interactableMesh = obj.GetComponent<InteractableIslandObject>();
            // Objects without InteractableIslandObject cost 1 durability per use.
            return interactableMesh ? interactableMesh.GetDurabilityCost() : 1;
        }

        private void CallAttackToSl(GameObject arg0, float arg1)
        {
            _equipModule.ProccedAttack();
        }

        private void SetNewAttackID()
        {
            if (IsPlayer)
            {
                _fpCharacterAttacker.SetAttackID(UnityEngine.Random.Range(_attackID_min, _attackID_max + 1));
            }
            else
            {
                _charAttacker.SetAttackID(UnityEngine.Random.Range(_attackID_min, _attackID_max + 1));
            }
        }

        private void SetNewUseID()
        {
            if (IsPlayer)
            {
                _fpCharacterAttacker.SetUseID(_useID);
            }
        }

        public virtual void OnDisable()
        {
            if (IsPlayer && _fpCharacterAttacker != null)
            {
                _fpCharacterAttacker.SetAttackID(-1);
            }

            // _onAttack is set only when the enable step got far enough to read it, so this guard
            // limits the removals to enables that went that far.
            if (_onAttack != null)
            {
                _onUse.RemoveListener(Use);
                _onAttack.RemoveListener(Attack);

                if (IsPlayer)
                {
                    OnAttack.RemoveListener(CallAttackToSl);
                    OnUse.RemoveListener(CallInteractToSl);
                }
            }

            _charMover = null;
            _charAttacker = null;
            _onAttack = null;
            _anim = null;
            _headTrans = null;
        }

        public virtual void Use() { }

        /// <summary>
        /// Re-rolls the id after every attack, so consecutive swings can pick different ids from
        /// the range.
        /// </summary>
        public virtual void Attack()
        {
            SetNewAttackID();
        }

        public HumanBodyBones GetMainHand()
        {
            return _mainHand;
        }
    }

    /// <summary>
    /// Carries the object that was hit and the damage dealt to it.
    /// </summary>
    [System.Serializable]
    public class AttackEvent : UnityEvent<GameObject, float> {}

    /// <summary>
    /// Carries the object that the tool was used on.
    /// </summary>
    [System.Serializable]
    public class InteractEvent : UnityEvent<GameObject> {}
}
