/*
 * Saved state of one scheduled push notification, serialized by Newtonsoft through the
 * JsonProperty attributes on its private setters. All times are SharedTime timestamps divided by
 * 1000.
 */
using Newtonsoft.Json;
using SharedLogic.SharedLogic.src.Core;
using UnityEngine;

public class EventNotification
{
    [JsonProperty]
    public bool IsSended { get; private set; }

    [JsonProperty] 
    public long CoolDownStartTime { get; private set; }
    
    [JsonProperty]
    public long LastSendTime { get; private set; }
    
    [JsonProperty]
    public int Timer { get; private set; }

    public void SetSended(int timer)
    {
        // CoolDownStartTime is set to the moment the timer ends, and LastSendTime to now.
        CoolDownStartTime = GetCurrentTimestamp() + timer;
        LastSendTime = GetCurrentTimestamp();
        Timer = timer;
        IsSended = true;
    }

    public void SetCanceled()
    {
        // Resetting everything to zero marks the notification as not sent.
        CoolDownStartTime = 0;
        LastSendTime = 0;
        Timer = 0;
        IsSended = false;
    }

    public bool InCoolDown(int coolDown)
    {
        var timestamp = CoolDownStartTime;
        var currentTime = GetCurrentTimestamp();

        // True while now is at or before CoolDownStartTime + coolDown; for example, with start
        // 1000 and cooldown 60, now 1050 gives true and now 1061 gives false.
        return timestamp + coolDown >= currentTime;
    }

    public long GetSecondsRemaining()
    {
        var timestamp = LastSendTime;
        var currentTime = GetCurrentTimestamp();

        // Counts down from LastSendTime + Timer and clamps at 0; for example, sent at 500 with
        // Timer 120, at time 580 it returns 40.
        var timeResult = timestamp + Timer - currentTime;

        if (timeResult > 0)
            return timeResult;
        
        return 0;
    }

    private long GetCurrentTimestamp()
    {
        var time = SharedTime.GetTimestamp(true);
        // The integer division drops the remainder, so every stored field and every comparison
        // uses this coarser unit.
        return time / 1000;
    }
}
