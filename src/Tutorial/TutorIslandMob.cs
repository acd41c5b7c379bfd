/*
 * Holds one mob's health against its MobsDef: Awake loads the def and fills Health from its HP,
 * and Damage lowers Health, reports each hit to DamageShower and, on the first hit that reaches
 * zero, turns the body into a box storage filled from the def's drop before calling the
 * IDieController. CanBeDamaged and IsAgressive read the _isDead flag set there, so the mob stops
 * counting as a target. The mob is in the shared AbstractMobs list only while it is enabled.
 */
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using Core;
using Core.Character;
using Core.Environments;
using Core.Interactions.Concrete;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using UnityEngine;

namespace Tutorial
{
    /// <summary>
    /// The tutorial's pirate: its stats come from the MobsDef named in the prefab; once its health is
    /// gone it dies and its body holds its drop, opened like a box.
    /// </summary>
    public class TutorIslandMob : AbstractMob, IDamageable
    {
        public float Health;

        [SerializeField]
        private string _mobId;
        [SerializeField]
        private GameObject _rangedAimPoint;

        private MobsDef _def;
        private bool _isDead;

        private void Awake()
        {
            // Set on instantiation, so WarStep never sees the pirate at zero health before it fights.
            _def = Definitions.GetIIslandSpawnable(_mobId) as MobsDef;
            Health = _def.HP;
        }

        public void Damage(float value, GameObject sender)
        {
            // Hits from objects tagged IslandMob.IgnoredTag change nothing and show nothing.
            if (sender.CompareTag(IslandMob.IgnoredTag))
                return;
            // Health never goes below zero: at 10 health a hit of 25 leaves 0, while the notice
            // still shows 25 as the damage.
            Health = Mathf.Clamp(Health - value, 0, float.MaxValue);
            DamageShower.Notify(GameLocalization.Localize(_def.GetNameKey()), Health, _def.HP, value, EnemyType.Aggressive);
            // Damage does not check _isDead itself, so later hits still reach this line; the flag
            // keeps the box and Die to one time.
            if (Health <= 0 && !_isDead)
            {
                _isDead = true;
                CreateBoxContainer();
                GetComponent<IDieController>().Die();
            }
        }

        private void CreateBoxContainer()
        {
            var storagesModule = UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>();
            // Only the first entry of DropId is rolled.
            var dropResult = UnitySharedLogic.Instance.SharedLogic.Get<DropModule>().GetDrop(_def.DropId[0]);
            var box = gameObject.AddComponent<BoxInteraction>();
            box.FurnitureType = FurnitureType.box;
            // The storage gets exactly one slot per dropped stack.
            box.Id = storagesModule.RegisterStorage(dropResult.Items.Count);
            box._boxNameKey = _def.GetNameKey();
            for (int i = 0; i < dropResult.Items.Count; i++)
            {
                storagesModule.Add(box.Id, dropResult.Items[i].ID, dropResult.Items[i].Count, 0, dropResult.Items[i].DurabilityMult);
            }
        }

        public bool CanBeCritical()
        {
            return false;
        }

        public override bool CanBeDamaged()
        {
            return !_isDead;
        }

        public override bool IsHuman()
        {
            return true;
        }

        public override bool IsAgressive()
        {
            return !_isDead;
        }

        public override Transform GetRangedAimPoint()
        {
            return _rangedAimPoint.transform;
        }

        public override string GetMobID()
        {
            return _def.Id;
        }

        public override float GetHealth()
        {
            return Health;
        }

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
