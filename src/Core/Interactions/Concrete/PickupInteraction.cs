/*
 * A pickup interaction that hands the actual pickup to the interactor's attacker component through
 * its OnPickUp event. When the event fires, the island object is extracted and a tutorial hook
 * runs. While enabled, the component sits in AutoHarvestObject's shared list.
 */
using System;
using Core.Character.InputSpace;
using Core.Environments;
using UnityEngine;
using UnityEngine.Events;

namespace Core.Interactions.Concrete
{
    public class PickupInteraction : AbstractInteraction, IDestoryable
    {
        /// <summary>
        /// Initialized to an empty action so Pickup can invoke it when no listener was added.
        /// </summary>
        public static Action OnTutorPickup = () => {};
        
        [SerializeField] private Collider[] _collidersToDeactivate = new Collider[0];
        private FPCharacterAttacker _fpAttacker;
        [SerializeField] private GameObject[] _objectsToDestroy;

        public override void Run(GameObject interactor)
        {
            _fpAttacker = interactor.GetComponent<FPCharacterAttacker>();
            // Earlier listeners are cleared so only this object's Pickup answers the attacker's
            // next OnPickUp.
            _fpAttacker.OnPickUp.RemoveAllListeners();
            _fpAttacker.PickUpInteraction();
            _fpAttacker.OnPickUp.AddListener(Pickup);
        }

        private void Pickup()
        {
            GetComponent<InteractableIslandObject>().Extract();
            OnTutorPickup();
        }

        public void DestroyThis()
        {
            // Colliders are disabled before anything is destroyed.
            foreach (var col in _collidersToDeactivate)
                col.enabled = false;
            
            // Only the listed objects and this component are destroyed. The GameObject itself goes
            // only when the list is empty.
            foreach (var obj in _objectsToDestroy)
            {
                Destroy(obj);
                Destroy(this);
            }

            if(_objectsToDestroy.Length == 0)
                Destroy(gameObject);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Registration is tied to the enabled state, so disabled pickups drop out of the list.
            AutoHarvestObject.Interactions.Add(this);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            AutoHarvestObject.Interactions.Remove(this);
        }
    }
}
