/*
 * A concrete, serializable UnityEvent carrying an IInteractiveObject, so Unity can show it in the
 * Inspector.
 */
namespace Core.Interactions
{
    using UnityEngine.Events;

    [System.Serializable]
    public class InterectiveObjectEvent : UnityEvent<IInteractiveObject>
    {
    }
}
