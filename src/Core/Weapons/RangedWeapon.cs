/*
 * Hitscan ranged tool for the player. Each frame it picks the nearest damageable mob whose aim
 * point is within _autoAimAngle of the camera and inside OverridedRange. It checks line of sight
 * with a raycast, shows that mob's info panel, and feeds the target and hit flag to the HUD aiming
 * indicator. Attack plays the firing effect and sound. It then damages that target directly with
 * OverridedDamage, or passes the attack to EquipmentModule.ProccedAttack when nothing is hittable.
 */
using System;
using System.Collections.Generic;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using Core.Environments;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using UI.PlayerControls;
using UnityEngine;
using Core.Audio;
using Core.Character.FirstPersonHands;
using DarkTonic.MasterAudio;
using Effects;
using Object = UnityEngine.Object;

namespace Core.Weapons
{
    public class RangedWeapon : AbstractTool
    {
        private float _autoAimAngle = 10f;
        [SerializeField] private LayerMask _aimLayers;
        [SerializeField] private GameObject _effectParent;
        
        private FirstPersonControl _playerFirstPersonControl;
        private EquipmentModule _equipModule;
        private Transform _closestTarget;
        private RaycastHit _hit;
        /// <summary>
        /// Recomputed every Update; Attack reads the value left by the latest frame, together with
        /// _closestTarget.
        /// </summary>
        private bool _canHit;

        public bool CanHit => _canHit;

        public override void OnEnable()
        {
            base.OnEnable();

            // Needs a Player-tagged object with FirstPersonControl, whose CameraParent is the
            // origin for every aim check; the effect starts hidden.
            var playerGo = GameObject.FindGameObjectWithTag("Player");
            _equipModule = UnitySharedLogic.Instance.SharedLogic.Get<EquipmentModule>();
            _playerFirstPersonControl = playerGo.GetComponent<FirstPersonControl>();

            DisableEffect();
        }

        private void Update()
        {
            _closestTarget = GetClosestPossibleTarget();

            _canHit = false;
            if (_closestTarget != null)
            {
                // The mob is found from the target's parents because _closestTarget is the mob's
                // ranged aim point rather than the mob's own transform.
                AbstractMob mob = _closestTarget.GetComponentInParent<AbstractMob>();
                var mobDef  = Definitions.GetIIslandSpawnable(mob.GetMobID()) as MobsDef; 

                // The variable dir holds the ray origin at the camera, and oppDir points from
                // there to the aim point.
                Vector3 dir = _playerFirstPersonControl.CameraParent.position;
                Vector3 oppDir = mob.GetRangedAimPoint().position -
                                 _playerFirstPersonControl.CameraParent.position;

                if (Physics.Raycast(dir, oppDir, out _hit, OverridedRange, _aimLayers, QueryTriggerInteraction.Ignore))
                {
                    // The health fraction is current health over the definition's HP, so 30 of 120
                    // gives 0.25; any positive DMG marks the mob as aggressive.
                    DamageShower.ShowPanel(GameLocalization.Localize(mobDef.GetNameKey()), mob.GetHealth() / mobDef.HP, mobDef.DMG > 0 ? EnemyType.Agressive : EnemyType.Neutral);
                    // The shot counts as hittable only when the first thing the ray meets has the
                    // mob's name, so another object in between blocks it.
                    _canHit = _hit.transform.name == mob.name;
                }
            }
            // The HUD always receives the current target and flag, including a null target when no
            // mob qualifies.
            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Get<HUDView>().AimingIndicators.SetRangedWeaponTarget(_closestTarget, _canHit);
        }

        private Transform GetClosestPossibleTarget()
        {
            var mobs = AbstractMob.AbstractMobs;

            return CheckPossibleTargetArray(mobs);
        }

        private Transform CheckPossibleTargetArray(List<AbstractMob> possibleTargets)
        {
            var currentMin = Mathf.Infinity;
            Transform resTransform = null;
            foreach (var target in possibleTargets)
            {
                if (target != null)
                {
                    var targetTrans = target.GetRangedAimPoint();
                    if (CheckIsPossibleToAim(targetTrans) && target.CanBeDamaged())
                    {
                        var distance = Vector3.Distance(targetTrans.position, _playerFirstPersonControl.CameraParent.position);
                        // Because of <=, the later entry in AbstractMobs wins among equally
                        // distant targets.
                        if (distance <= currentMin)
                        {
                            currentMin = distance;
                            resTransform = targetTrans;
                        }
                    }
                }
            }

            return resTransform;
        }

        private bool CheckIsPossibleToAim(Transform targetTrans)
        {
            // The angle test runs first; the distance must then be strictly below OverridedRange,
            // the same range the Update raycast uses as its length.
            if (!GALMEZA.InFOV.IsInFOVInAngles(_playerFirstPersonControl.CameraParent, targetTrans, _autoAimAngle))
            {
                return false;
            }

            var distance = Vector3.Distance(targetTrans.position,
                _playerFirstPersonControl.CameraParent.position);

            return distance < OverridedRange;
        }

        public override void Attack()
        {
            DoEffect();
            // A miss or a blocked shot still goes through the equipment module; a hittable target
            // is damaged here instead, without that call.
            if (_closestTarget == null || !_canHit)
            {
                _equipModule.ProccedAttack();
            }
            else
            {
                Hit(_closestTarget, OverridedDamage, this.gameObject);
            }
        }

        private void DoEffect()
        {
            var ps = _effectParent.GetComponentsInChildren<ParticleSystem>();
            
            _effectParent.SetActive(true);

            foreach (var particle in ps)
            {
                particle.Play();
            }
            MasterAudio.PlaySound3DAtTransform("Hit_firearm", transform);
            // Each shot schedules its own hide one second later.
            Invoke(nameof(DisableEffect), 1f);
        }

        private void DisableEffect()
        {
            _effectParent.SetActive(false);
        }

        private void Hit(Transform target, float damage, GameObject damager)
        {
            var damageable = target.GetComponentInParent<IDamageable>();
            // The last check keeps the weapon from damaging an IDamageable on its own object.
            if (damageable != null && damageable.CanBeDamaged() &&
                damager.GetComponent<IDamageable>() != damageable)
            {
                ImpactEffect(target);
                ImpactSound(target, SoundType.Hited);
                damageable.Damage(damage, damager);
                OnAttack.Invoke(target.gameObject, damage);
            }
        }

        private void ImpactEffect(Transform targetTrans)
        {
            // The null-conditional call skips targets without an impact component, which is looked
            // up on the aim-point transform itself and not its parents.
            targetTrans.GetComponent<IImpactEffect>()?.Impact(targetTrans.transform.position, targetTrans.transform.eulerAngles);
        }

        private void ImpactSound(Transform targetTrans, SoundType soundType)
        {
            targetTrans.transform.GetComponent<IImpactSound>()?.PlaySingle(soundType);
        }
    }
}
