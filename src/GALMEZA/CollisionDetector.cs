/*
 * Relays Unity's trigger and collision callbacks for this object as three events: enter, stay and
 * exit. Each event says whether the contact was a trigger or a collision and passes the other
 * collider. Other components can subscribe to these contacts without writing their own physics
 * callbacks.
 */
using System;
using UnityEngine;

namespace GALMEZA
{
    public class CollisionDetector : MonoBehaviour
    {
        public event Action<CollisionType, Collider> OnPhysicsEnter;
        public event Action<CollisionType, Collider> OnPhysicsStay;
        public event Action<CollisionType, Collider> OnPhysicsExit;

        
        private void OnTriggerEnter(Collider c)
        {
            OnPhysicsEnter?.Invoke(CollisionType.Trigger, c);
        }

        private void OnTriggerExit(Collider c)
        {
            OnPhysicsExit?.Invoke(CollisionType.Trigger, c);
        }

        private void OnTriggerStay(Collider c)
        {
            OnPhysicsStay?.Invoke(CollisionType.Trigger, c);
        }
        
        /// <summary>
        /// Collision callbacks pass a Collision, but only its collider is forwarded, so contact
        /// points and impulse are not passed on.
        /// </summary>
        private void OnCollisionEnter(Collision c)
        {
            OnPhysicsEnter?.Invoke(CollisionType.Collision, c.collider);
        }

        private void OnCollisionExit(Collision c)
        {
            OnPhysicsExit?.Invoke(CollisionType.Collision, c.collider);
        }

        private void OnCollisionStay(Collision c)
        {
            OnPhysicsStay?.Invoke(CollisionType.Collision, c.collider);
        }

        public enum CollisionType
        {
            Trigger,
            Collision
        }
    }
}
