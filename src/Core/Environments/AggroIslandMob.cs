/*
 * A damageable island mob whose stats come from a MobsDef set through SetMob. Damage reduces
 * Health by an armor fraction and reports each hit to the damage display. On the first drop to
 * zero it records a kill statistic, grants experience, starts a delayed destroy and reports the
 * death. Update reads the same definition every frame to drive animator speeds. Update and Damage
 * both read _def, so SetMob must run before either. OnEnable and OnDisable keep the instance in
 * the shared AbstractMobs list only while it is enabled.
 */
using System.Collections;
using System.Linq;
using Core.Character;
using Core.Character.AI;
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using Core.Settings;
using SimpleUI;
using UnityEngine;

namespace Core.Environments
{
    public class AggroIslandMob : AbstractMob, IDamageable
    {
        /// <summary>
        /// Damage coming from any object with this tag is ignored, so mobs do not hurt each other.
        /// </summary>
        public const string IgnoredTag = "Enemy";

        /// <summary>
        /// Armor is a fraction of each hit that gets absorbed, not a flat amount.
        /// </summary>
        public float Armor, Health, DamageOfMob;

        /// <summary>
        /// Guards the death branch so kill statistics and experience are granted once even if later
        /// hits land.
        /// </summary>
        public bool IsDead;

        private MobsDef _def;
        private bool _isAlive;
        private Animator _animator;
        private bool _containsSpeedParam;
        private bool _containsAttackSpeedParam;

        private HumanoidInput _humInput;
        
        [SerializeField] private GameObject _rangedAimPoint;
        private float MagicKoeffForSpeed = 20;

        public override string GetMobID()
        {
            if (_def == null)
            {
                return "Undefined";
            }
            return _def.Id;
        }

        public override float GetHealth()
        {
            return Health;
        }

        private IEnumerator Start()
        {
            _humInput = GetComponent<HumanoidInput>();
            _animator = GetComponent<Animator>();
            // Checked once so Update only writes speed parameters that this animator actually has.
            _containsSpeedParam = _animator.parameters.Count(c => c.nameHash == AnimatorHashes.MoveSpeed) > 0;
            _containsAttackSpeedParam = _animator.parameters.Count(c => c.nameHash == AnimatorHashes.AttackSpeed) > 0;
            // The child colliders are disabled for the first frame and re-enabled after one yield.
            var colls = GetComponentsInChildren<Collider>();
            foreach (var col in colls)
                col.enabled = false;
            yield return null;
            foreach (var col in colls)
                col.enabled = true;
        }

        /// <summary>
        /// Copies HP and DMG from the definition. Damage, GetMobID, Update and the death report all
        /// rely on the _def stored here.
        /// </summary>
        public void SetMob(MobsDef currentMob)
        {
            _def = currentMob;
            Health = _def.HP;
            DamageOfMob = _def.DMG;
        }

        public void Damage(float value, GameObject sender)
        {
            if (sender.CompareTag(IgnoredTag))
                return;
            // Armor scales the hit: with Armor 0.2 and value 10, the mob takes 8.
            value -= Armor * value;
            float dmg = value;
            // Health is clamped at zero, so overkill never makes it negative.
            Health = Mathf.Clamp(Health - value, 0, float.MaxValue);
            // Sent on every hit, including the killing one. Definitions with DMG above zero are
            // shown as Mob, and all others as Animal.
            DamageShower.Notify(GameLocalization.Localize(_def.GetNameKey()),Health,_def.HP,dmg,_def.DMG > 0 ? EnemyType.Mob : EnemyType.Animal);
            if (Health <= 0 && !IsDead)
            {
                IsDead = true;
                SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic
                    .Get<StatisticModule>().StoreStatitic(ActionType.Kill, _def.Id, 1);
                var dieController = GetComponent<IDieController>();
                SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<ConcreteSharedLogic.Modules.ExperienceModule>().AddXPByReason(_def.exp);
                _isAlive = false;
                // The mob is destroyed three seconds after death.
                dieController.DieWithDestroy(3f);
                Anal.AnalManager.MobDie(SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<ConcreteSharedLogic.Modules.ExperienceModule>().GetLvl(), SceneNames.CurrentScene, _def?.Id);
            }
        }

        public override bool CanBeDamaged()
        {
            return !IsDead;
        }

        public override Transform GetRangedAimPoint()
        {
            return _rangedAimPoint.transform;
        }

        private void Update()
        {
            if(_containsSpeedParam)
                _humInput.SetSpeeds(_def.WalkSpeedKoeff, _def.MoveSpeedKoeff);
            if(_containsAttackSpeedParam)
                _animator.SetFloat(AnimatorHashes.AttackSpeed, 1 / _def.AttackSpd);
        }

        public bool CanBeCritical()
        {
            if (_humInput == null)
                return false;
            return _humInput.GetCanCrititcal();
        }

        #region Abstract methods

        public override bool IsHuman() { return true; }

        /// <summary>
        /// A mob with no HumanoidInput never counts as aggressive.
        /// </summary>
        public override bool IsAgressive() { return _humInput != null && _humInput.GetIsAgressive();}

        #endregion
        
        private void OnEnable()
        {
            AbstractMobs.Add(this);
        }

        private void OnDisable()
        {
            AbstractMobs.Remove(this);
        }
    }
}
