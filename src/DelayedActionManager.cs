/*
 * Runs callbacks after a delay given in seconds. Update checks the pending list every five seconds
 * rather than every frame, so an action can fire up to five seconds late. Times come from
 * SharedTime.GetTimestamp(true) in milliseconds. One-shot actions are removed after they run,
 * while repeating ones restart their timer.
 */
using System;
using System.Collections.Generic;
using SharedLogic.SharedLogic.src.Core;
using UnityEngine;

public class DelayedAction
{
    public string Name;
    public Action FutureAction;
    public long StartTime;
    public long DelayTimer;
    public bool IsRepeating;
}

public class DelayedActionManager : SingletonMonoBehaviour<DelayedActionManager>
{
    private float _repeatTime = 5f; // seconds
    private List<DelayedAction> _actionsToDelay;

    private float _currentTimer = 0;

    protected override void OnAwake()
    {
        _actionsToDelay = new List<DelayedAction>();
    }

    void Update()
    {
        _currentTimer += Time.deltaTime;
        if (_currentTimer >= _repeatTime)
        {
            CheckDelayedAction();
            // Resetting to zero instead of subtracting the interval drops any overshoot, so checks
            // drift slightly past every five seconds.
            _currentTimer = 0;
        }
    }

    public void SetDelayedAction(Action actionToDelay, int delayTime)
    {
        _actionsToDelay.Add(new DelayedAction
        {
            FutureAction = actionToDelay,
            StartTime = SharedTime.GetTimestamp(true),
            DelayTimer = delayTime
        });
    }

    public void SetRepeatedActionByName(string actionName, Action actionToDelay, int repeatTime)
    {
        _actionsToDelay.Add(new DelayedAction
        {
            Name = actionName,
            FutureAction = actionToDelay,
            StartTime = SharedTime.GetTimestamp(true),
            DelayTimer = repeatTime,
            IsRepeating = true
        });
    }

    private void CheckDelayedAction()
    {
        // Removal waits for a second pass because removing from a List inside its own foreach
        // would throw.
        var elementsToRemove = new List<DelayedAction>();
        //foreach action we need to proceed
        foreach (var action in _actionsToDelay)
        {
            // Example: with StartTime 10000 ms and DelayTimer 3, the action fires once the
            // timestamp reaches 13000.
            if (action.StartTime + action.DelayTimer * 1000 <= SharedTime.GetTimestamp(true))
            {
                action.FutureAction();

                if (action.IsRepeating)
                {
                    // Restarting from the current time, not from the scheduled time, lets each
                    // repeat interval stretch by the check delay.
                    action.StartTime = SharedTime.GetTimestamp(true);
                }
                else
                {
                    elementsToRemove.Add(action);
                }
            }
        }

        foreach (var element in elementsToRemove)
        {
            _actionsToDelay.Remove(element);
        }
    }
}
