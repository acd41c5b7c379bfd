using Core.Building;
using UnityEngine;

namespace Core.Interactions.Concrete
{
    /// <summary>
    /// Generic removal that delegates to any IRemovable on the same object.
    /// </summary>
    public class RemoveInteraction : AbstractInteraction
    {
        private void Awake()
        {
            // Set in Awake, so the type is already Destroy when OnEnable registers it.
            _interactionType = InteractionType.Destroy;
        }

        public override void Run(GameObject interactor)
        {
            GetComponent<IRemovable>()?.Remove();
        }
    }
}
