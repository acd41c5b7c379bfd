/*
 * Moves a projectile along a gently curving path and damages the first IDamageable it reaches.
 * Each LateUpdate casts a ray along the current forward for exactly the distance the bolt is about
 * to travel. A hit ends the bolt; otherwise it steps forward, drops by the gravity term and turns
 * to face the new point. The bolt also destroys itself once _lifeTime seconds have passed.
 */
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace Core.Weapons.Bullets
{
    public class Bolt : MonoBehaviour
    {
        [SerializeField] private float _lifeTime = 5.0f;
        [SerializeField] private float _speed = 100.0f;
        [SerializeField] private Vector3 _gravityForce = new Vector3(0, -0.1f, 0);
        [SerializeField] private float _minDamage;
        [SerializeField] private float _maxDamage;
        [SerializeField] private LayerMask _attackLayers;
        public UnityEvent OnImpact;

        private Ray _ray;
        private RaycastHit _hit;
        private Transform _selfTrans;

        private void Start()
        {
            _selfTrans = transform;
            // Kept in units per second; each frame's step is scaled by that frame's delta.
        }

        private void LateUpdate()
        {
            _ray.origin = _selfTrans.position;
            _ray.direction = _selfTrans.forward;

            var step = _speed * Time.deltaTime;

            // Any collider on _attackLayers stops the bolt, but only one with an IDamageable in
            // its parents takes damage and raises OnImpact.
            if (Physics.Raycast(_ray, out _hit, step, _attackLayers, QueryTriggerInteraction.Ignore))
            {
                var damageable = _hit.collider.GetComponentInParent<IDamageable>();
                if (damageable != null)
                {
                    // The float Random.Range includes both ends, so damage lies in [_minDamage,
                    // _maxDamage], and the bolt's own object is passed as sender.
                    var randomDamage = Random.Range(_minDamage, _maxDamage);
                    damageable.Damage(randomDamage, gameObject);
                    OnImpact.Invoke();
                }

                Destroy(gameObject);
            }
            else
            {
                var forward = _selfTrans.forward * step;
                var gravity = _gravityForce * Time.deltaTime;
                var fullDirection = _selfTrans.position + forward + gravity;

                _selfTrans.LookAt(fullDirection);
                // Speed is recomputed from the actual displacement, so the gravity term slowly
                // adds to it: at 100 u/s with 0.02 s frames, the step is 2 units forward plus
                // 0.002 down, giving about 100.00005 next frame.
                _speed = Vector3.Distance(_selfTrans.position, fullDirection) / Time.deltaTime;
                _selfTrans.position = fullDirection;
            }

            _lifeTime -= Time.deltaTime;

            if (_lifeTime <= 0)
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Reports only the lower bound, not the random amount actually dealt on impact.
        /// </summary>
        public float GetDamage()
        {
            return _minDamage;
        }
    }
}
