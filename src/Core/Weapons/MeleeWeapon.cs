/*
 * Melee weapon that finds targets with a sphere cast from the aiming transform along its forward
 * direction, using the width, length and layer mask from AttackStats and ignoring triggers. Use
 * looks for the first hit object that can be extracted and extracts it. Attack looks for the first
 * damageable object other than the attacker and damages it, with extra damage when the target can
 * take a critical hit. Both raise the inherited events and play impact effects and sounds on the
 * object that was hit.
 */
using UnityEngine;
using Core.Audio;
using Core.Character;
using Core.Interactions.Concrete;
using Effects;

namespace Core.Weapons
{
    public class MeleeWeapon : AbstractTool
    {
        [SerializeField] private AttackStats _stats;
        [SerializeField] private GameObject _impactParticles;
        [SerializeField] private float _particlesLifeTime = 5;
        [SerializeField] private float _state = 1;
        [SerializeField] private float _damageGain = 3;

        private int _deathLayer;
        /// <summary>
        /// A reused buffer, so casts allocate nothing per swing and report at most 75 hits. Unity
        /// does not sort these results, so "first" below means first in the buffer, not nearest.
        /// </summary>
        private RaycastHit[] _hits = new RaycastHit[75];

        public override void OnEnable()
        {
            base.OnEnable();
            if (!IsPlayer)
            {
                // Enemies set their mover's state and cache the layer named Death; for the player
                // _deathLayer stays 0, so the death check reads the base layer.
                _charMover.SetStateInput(_state);
                _deathLayer = _anim.GetLayerIndex("Death");
            }
        }

        public override void Use()
        {
            base.Use();
            int resultCount = Physics.SphereCastNonAlloc(new Ray(_headTrans.position, _headTrans.forward),
                _stats.AttackWidth, _hits, _stats.AttackLength, _stats.AttackLayer, QueryTriggerInteraction.Ignore);

            Extract(resultCount);
        }

        public override void Attack()
        {
            int resultCount = Physics.SphereCastNonAlloc(new Ray(_headTrans.position, _headTrans.forward),
                _stats.AttackWidth, _hits, _stats.AttackLength, _stats.AttackLayer, QueryTriggerInteraction.Ignore);

            // No damage is dealt while the animator is in, or moving into, a state tagged Death.
            if (!_anim.GetCurrentAnimatorStateInfo(_deathLayer).IsTag("Death") &&
                !_anim.GetNextAnimatorStateInfo(_deathLayer).IsTag("Death"))
            {
                // Example: OverridedDamage 25 deals 25; at its default of -1, _stats.Damage is
                // used.
                Hit(resultCount, OverridedDamage > 0 ? OverridedDamage : _stats.Damage, _anim.gameObject);
            }
        }

        private void Hit(int count, float damage, GameObject damager)
        {
            int i = 0;
            IDamageable damageable = null;

            // Skips hits that cannot take damage and the attacker's own IDamageable; i ends at the
            // first valid hit, or at count when none qualifies.
            for (; i < count; i++)
            {
                damageable = _hits[i].transform.GetComponent<IDamageable>();

                if (damageable == null || !damageable.CanBeDamaged() || damager.GetComponent<IDamageable>() == damageable)
                {
                    continue;
                }
                
                break;
            }

            if (i >= count)
            {
                return;
            }

            if (damageable.CanBeCritical())
            {
                // Example: 10 damage against a target that can take a critical hit, with no gain
                // override and the default _damageGain of 3, becomes 30.
                damage *= OverridedGain > 0 ? OverridedGain : _damageGain;
            }

            damageable.Damage(damage, damager);
            OnAttack.Invoke(_hits[i].transform.gameObject, damage);
            ImpactEffect(_hits[i]);
            ImpactSound(_hits[i],SoundType.Hited);
            DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform("Hit_Universal",transform,1f);
        }

        private void Extract(int count)
        {
            int i = 0;
            IExtractable extractable = null;

            for (; i < count; i++)
            {
                extractable = _hits[i].transform.GetComponent<IExtractable>();

                if (extractable == null)
                {
                    continue;
                }

                ChopInteraction chop = _hits[i].transform.GetComponent<ChopInteraction>();
                // A chop target counts only while IsChopping is true; otherwise the search moves
                // on to the next hit.
                if (chop != null && !chop.IsChopping())
                {
                    Debug.Log("stoped choping - no extract");
                    continue;
                }
                
                break;
            }

            if (i >= count)
            {
                return;
            }

            // OnUse is raised before Extract runs, so the durability cost is read from the object
            // in its state before extraction.
            OnUse.Invoke(_hits[i].transform.gameObject);
            extractable.Extract();
            ImpactEffect(_hits[i]);
            ImpactSound(_hits[i],SoundType.Extract);
        }

        private void SpawnImpact(Vector3 pos, Vector3 rot)
        {
            GameObject impactObject = Instantiate(_impactParticles);
            impactObject.transform.position = pos;
            impactObject.transform.up = rot;
            Destroy(impactObject, _particlesLifeTime);
        }

        private void ImpactEffect(RaycastHit hit)
        {
            // Impact effects and sounds are optional components on the hit object, and the
            // null-conditional calls skip objects without them.
            IImpactEffect impactEffect = hit.transform.GetComponent<IImpactEffect>();
            impactEffect?.Impact(hit.point, hit.normal);
        }
        private void ImpactSound(RaycastHit hit,SoundType soundType)
        {
            IImpactSound impactEffect = hit.transform.GetComponent<IImpactSound>();
            impactEffect?.PlaySingle(soundType);
        }
    }
}
