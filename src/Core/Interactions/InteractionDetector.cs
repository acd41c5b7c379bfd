/*
 * Each LateUpdate casts a ray from the first camera's position along its forward axis and resolves
 * the hit transform through AbstractInteraction.Interactions for the current interaction type.
 * When the hit transform changes, it fires OnInterectionLost for the previous one and
 * OnInterectionCatch for the new one, and toggles selection. While a registered object stays under
 * the ray, it is run on the button that matches the type.
 */
using System;
using UI.PlayerControls;
using UnityEngine;

namespace Core.Interactions 
{
    public class InteractionDetector : MonoBehaviour 
    {
        [SerializeField] private float _castRadius = 1f;
        [SerializeField] private float _castDistance = 4f;
        [SerializeField] private InteractionType _interactionType;
        [SerializeField] private LayerMask _castLayers;
        
        public InterectiveObjectEvent OnInterectionCatch;
        public InterectiveObjectEvent OnInterectionLost;
        
        private Transform _playerCameraTrans;
        private Transform _selfTrans;
        private Transform _oldInterTrans;

        public void SetInteractionType(InteractionType interactionType)
        {
            // Switching type deselects the current object and forgets the last hit, so on the next
            // frame the same transform counts as new and is looked up in the new type's
            // dictionary, with no lost event for it.
            if (_interactionType != interactionType) 
            {
                if (AbstractInteraction.CurrentSelected != null)
                    AbstractInteraction.CurrentSelected.SetSelected(false);

                _interactionType = interactionType;
                _oldInterTrans = null;
            }
        }

        void Start() 
        {
            // Needs at least one enabled camera at Start; index 0 throws otherwise.
            _playerCameraTrans = Camera.allCameras[0].transform;
            _selfTrans = transform;
        }

        private void LateUpdate() 
        {
            Ray ray = new Ray(_playerCameraTrans.position, _playerCameraTrans.forward); 
            RaycastHit hit = new RaycastHit();
            Transform hitTransform = null;
            // Trigger colliders are ignored. hit.transform is the attached Rigidbody's transform
            // when there is one, so that is the transform that must be registered.
            if (Physics.Raycast(ray, out hit, _castDistance, _castLayers, QueryTriggerInteraction.Ignore)) 
            {
                hitTransform = hit.transform;
            }

            if (_oldInterTrans != hitTransform) {
                if (_oldInterTrans != null) 
                {
                    AbstractInteraction oldObj = !AbstractInteraction.Interactions[(int)_interactionType].ContainsKey(_oldInterTrans) ? null : AbstractInteraction.Interactions[(int)_interactionType][_oldInterTrans];
                    // The events receive null when the transform isn't registered for this type,
                    // so listeners must accept null.
                    OnInterectionLost.Invoke(oldObj);
                    if (oldObj != null) {
                        oldObj.SetSelected(false);
                    }
                }
                
                if (hitTransform != null) 
                {
                    AbstractInteraction newObj = !AbstractInteraction.Interactions[(int)_interactionType].ContainsKey(hitTransform) ? null : AbstractInteraction.Interactions[(int)_interactionType][hitTransform];
                    OnInterectionCatch.Invoke(newObj);
                    
                    if (newObj != null) 
                    {
                        newObj.SetSelected(true);
                    }
                }
            }
            
            // Recorded whether or not anything was hit, so losing the target fires
            // OnInterectionLost once and not every frame.
            _oldInterTrans = hitTransform;
            if (hitTransform == null) 
            {
                return;
            }
            
            var interSceneObj = !AbstractInteraction.Interactions[(int)_interactionType].ContainsKey(hitTransform) ? null : AbstractInteraction.Interactions[(int)_interactionType][hitTransform];
            
            if (interSceneObj == null)
                return;

            switch (_interactionType) 
            {
                case InteractionType.Default:
                    // Default fires on press, while Upgrade and Destroy fire on release. When
                    // CanBeDroppedInInventory is false, Run is skipped and a notification is shown
                    // instead.
                    if (CustomInput.CustomButton.AllButtons["Interact"].GetButtonDown())
                    {
                        if (!interSceneObj.CanBeDroppedInInventory())
                            HUDView.Notify(GameLocalization.Localize("full_inventory_key"));
                        else
                            interSceneObj.Run(gameObject);
                    }
                    break;
                case InteractionType.Upgrade:
                    if (CustomInput.CustomButton.AllButtons["Build"].GetButtonUp()) 
                    {
                        interSceneObj.Run(gameObject);
                    }
                    break;
                case InteractionType.Destroy:
                    if (CustomInput.CustomButton.AllButtons["Delete"].GetButtonUp()) 
                    {
                        interSceneObj.Run(gameObject);
                    }
                    break;
                default:
                    // Reached only for an enum value other than these three while a registered
                    // object is under the ray.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
