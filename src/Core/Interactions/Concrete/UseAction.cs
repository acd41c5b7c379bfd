/*
 * Exposes an interaction whose Run just invokes an inspector-configured event, passing the
 * interactor along.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Core.Interactions.Concrete
{
    /// <summary>
    /// A concrete serializable subclass lets the inspector show and edit the generic event.
    /// </summary>
    [System.Serializable]
    public class UseActionEvent : UnityEvent<GameObject>
    {
    }

    public class UseEventInteraction : AbstractInteraction
    {
        [SerializeField] private UseActionEvent _useAction;

        public override void Run(GameObject interactor) => _useAction.Invoke(interactor);
    }
}
