/*
 * Shows radial progress for a timed action. StartInteraction shows the object and fills
 * _circleImage from 0 to 1 over the given seconds, then invokes the end action and hides itself.
 * StopInteraction hides it without invoking the action.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

public class LongInteractionUI : MonoBehaviour 
{
    [SerializeField]
    private Image _circleImage;
    private float _interactionTime = 3;

    private bool _interactionOn = false;
    private System.Action _endAction;
    private float _currentTimer = 0f;
    public void StartInteraction(System.Action endAction, float interactionTimer)
    {
        _endAction = endAction;
        _interactionOn = true;
        _interactionTime = interactionTimer;
        _circleImage.fillAmount = 0;
        _currentTimer = 0f;
        gameObject.SetActive(true);
    }
    public void StopInteraction()
    {
        // Update does not run while the object is inactive, so hiding also freezes the timer.
        gameObject.SetActive(false);
        _interactionOn = false;
    }
    
    private void Update()
    {
        if (_interactionOn)
        {
            _currentTimer += Time.deltaTime;
            // Example: with a 2-second timer, after 0.5 seconds the fill is 0.25.
            _circleImage.fillAmount = _currentTimer / _interactionTime;

            if (_currentTimer >= _interactionTime)
            {
                // Fires on the first frame the timer reaches the target, then StopInteraction
                // prevents a second call.
                _endAction.Invoke();
                StopInteraction();
            }
        }
    }
}
