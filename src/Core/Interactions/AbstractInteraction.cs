/*
 * Keeps a static registry of enabled interactive objects, with one dictionary per InteractionType
 * value keyed by transform, so that a raycast hit can be turned back into its interaction. Each
 * object registers under its _interactionType in OnEnable and leaves in OnDisable. SetSelected
 * tints the outline materials gathered by RecalcRenderers and tracks the single static
 * CurrentSelected object. Subclasses supply Run and set _interactionType.
 */
using System.Collections.Generic;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;

namespace Core.Interactions
{
    public abstract class AbstractInteraction : MonoBehaviour, IInteractiveObject
    {
        private static Dictionary<int, Dictionary<Transform, AbstractInteraction>> _interactions;

        /// <summary>
        /// Built lazily on first access, with an empty inner dictionary for every enum value, so a
        /// lookup by any InteractionType finds a dictionary; the outer key is the enum cast to int.
        /// </summary>
        public static Dictionary<int, Dictionary<Transform, AbstractInteraction>> Interactions 
        {
            get 
            {
                if (_interactions == null) 
                {
                    _interactions = new Dictionary<int, Dictionary<Transform, AbstractInteraction>>();
                    
                    foreach (var value in System.Enum.GetValues(typeof(InteractionType)))
                    {
                        _interactions.Add((int)value, new Dictionary<Transform, AbstractInteraction>());
                    }
                }

                return _interactions;
            }
        }

        public IconInteractionType _currentIconInteraction;
        /// <summary>
        /// Must be set before OnEnable and kept while enabled, because OnDisable removes the
        /// transform from the dictionary of whatever type is current at that point.
        /// </summary>
        protected InteractionType _interactionType;
        protected EquipmentModule _equipModule;
        public static AbstractInteraction CurrentSelected;

        private void Start() 
        {
            // Objects with an Animator get a BoxCollider, which the physics raycast in
            // InteractionDetector needs in order to hit them.
            if (this.GetComponent<Animator>() != null) 
            {
                this.gameObject.AddComponent<BoxCollider>();
            }
            
            _equipModule = SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<EquipmentModule>();
            _interactableIslandObject = GetComponent<Core.Environments.InteractableIslandObject>();
        }

        public abstract void Run(GameObject interactor);

        protected List<Material> _materialOutline = new List<Material>();
        private Core.Environments.InteractableIslandObject _interactableIslandObject;

        public bool CanBeDroppedInInventory()
        {
            // Returns true when there is no InteractableIslandObject, and also before Start has
            // looked it up.
            return _interactableIslandObject == null || _interactableIslandObject.CanDropBePickuped();
        }

        protected virtual void OnEnable() 
        {
            RecalcRenderers();
            // Dictionary.Add throws if this transform is already registered for the same type.
            Interactions[(int)_interactionType].Add(transform, this);
        }

        protected virtual void OnDisable() {
            Interactions[(int)_interactionType].Remove(transform);
            SetSelected(false);
        }

        public virtual void SetSelected(bool isSelected) 
        {
            foreach (var material in _materialOutline) 
            {
                material.SetColor("_outlineColor", isSelected ? new Color(0.30859375f, 0.96875f, 0.375f, 0.0f) : Color.black);
            }

            // Deselecting clears CurrentSelected only if this object was the selected one.
            if (isSelected)
                CurrentSelected = this;
            else if (CurrentSelected == this)
                CurrentSelected = null;
        }

        public virtual bool CanInteract(InteractionType interactionType) 
        {
            return _interactionType == interactionType;
        }

        public void RecalcRenderers() 
        {
            _materialOutline = new List<Material>();
            Renderer[] renderers = GetComponentsInChildren<Renderer>(true);

            for (int i = 0; i < renderers.Length; ++i) 
            {
                // The property is checked on sharedMaterial, and .material is read only for
                // matching renderers. Reading it gives each such renderer its own material
                // instance, so outline colour changes don't reach other objects that share the
                // asset; only the first material of each renderer is collected.
                if (renderers[i].sharedMaterial && renderers[i].sharedMaterial.HasProperty("_outlineColor"))
                {
                    _materialOutline.Add(renderers[i].material);
                }
            }
        }
    }
}
