using Core.Building;
using UnityEngine;

namespace Core.Interactions.Concrete
{
    /// <summary>
    /// Generic removal that delegates to any IRemovable on the same object.
    /// </summary>
    public class RemoveInteraction : AbstractInteraction
    {
        private void Start()
        {
            // Set in Start, so the type is only Destroy from the first frame on.
            _interactionType = InteractionType.Destroy;
        }

        public override void Run(GameObject interactor)
        {
            GetComponent<IRemovable>()?.Remove();
        }
    }
}
