/*
 * Relays pointer down and pointer up on this UI element to plain C# events. The required Image
 * gives the event system a raycast target. When there are no subscribers, the calls do nothing.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class CustomButtonTouchHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public event Action PointerDownEvent;
    public event Action PointerUpEvent;
    
    public void OnPointerDown(PointerEventData eventData)
    {
        PointerDownEvent?.Invoke();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        PointerUpEvent?.Invoke();
    }
}
