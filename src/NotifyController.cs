/*
 * Manages local event notifications for energy refill, raft travel end, the food chest and island
 * resource recovery. On pause it schedules those whose timers are running, and on resume and at
 * start it cancels any still marked as sent. Module references are fetched once shared logic is
 * initialized, either at once or through a one-shot OnSlInitialized subscription. Each send
 * respects a per-type cooldown and persists its state through EventNotifications.
 */
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.SharedLogic.src.Core;
using System;
using System.Linq;
using UnityEngine;

public class NotifyController : SingletonMonoBehaviour<NotifyController>
{
    private long TIME_SINCE_START_TO_SHOW_EVENT_NOTIF;

    private const string FOOD_EVENT_SHOP_RES_ID = "ShopAppChestFood";

    private ShopResource _foodEventShopRes;

    private EnergyModule _energyModule;
    private RaftTravelModule _raftTravelModule;
    private ShopModule _shopModule;

    private void Start()
    {
        // First throws at start if the shop resource with this id, or the push config below, is
        // missing.
        _foodEventShopRes = Definitions.GetAll<ShopResource>()
            .First(x => x.id == FOOD_EVENT_SHOP_RES_ID);

        var pushConfigs = Definitions.GetAll<PushConfig>();
        // The offset is treated as seconds; it is multiplied by 1000 to compare against
        // millisecond timestamps.
        TIME_SINCE_START_TO_SHOW_EVENT_NOTIF = pushConfigs.First(c => c.Id == "TIME_SINCE_START_TO_SHOW_EVENT_NOTIF").Offset;

        // If shared logic is already ready, Init runs now; otherwise the handler runs it once and
        // unsubscribes itself.
        if (SingletonMonoBehaviour<UnitySharedLogic>.Instance.IsInitialized)
            Init();
        else
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.OnSlInitialized += OnSlInitializedHandler;

        CancelAllEventNotifs();
    }

    /// <summary>
    /// Pausing schedules notifications, and resuming cancels whatever was marked as sent.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause)
            SendAllEventNotifs();
        else
            CancelAllEventNotifs();
    }


    private void Init()
    {
        _energyModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<EnergyModule>();
        _raftTravelModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<RaftTravelModule>();
        _shopModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<ShopModule>();
    }

    private void OnSlInitializedHandler()
    {
        SingletonMonoBehaviour<UnitySharedLogic>.Instance.OnSlInitialized -= OnSlInitializedHandler;

        Init();
    }

    private void SendAllEventNotifs()
    {
        // The module fields are null until Init runs, and online the times are not valid before
        // the server clock is synced (local play uses the device clock). Either case skips the
        // whole method.
        if (!SingletonMonoBehaviour<UnitySharedLogic>.Instance.IsInitialized || (!UnitySharedLogic.UseLocalState && !SharedTime.Synced)) return;

        // The three timer notifications wait until the player's start time plus the configured
        // offset has passed. For example, an offset of 3600 holds them back for the first hour.
        if (SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<TimeModule>().GetStartTime() + (TIME_SINCE_START_TO_SHOW_EVENT_NOTIF * 1000) <= SharedTime.GetTimestamp(true))
        {
            // Only a positive remaining time is scheduled, passed as the delay to SendEventNotif.
            int timeToRefreshAllEnergy = (int)_energyModule.GetTimeToRefreshAllEnergy();
            if (timeToRefreshAllEnergy > 0)
                SendEventNotif(EventNotificationType.EnergyRecovery, timeToRefreshAllEnergy);

            // A fast trip gets no end-of-travel notification.
            if (_raftTravelModule.GetIsTravel() && !_raftTravelModule.GetIsFastTravel())
            {
                long remainedTravelTime = SharedTime.FromMSToSec(_raftTravelModule.GetRemainedTravelTimeInMS());
                if (remainedTravelTime > 0)
                    SendEventNotif(EventNotificationType.EndTravel, (int)remainedTravelTime);
            }

            long foodChestLeftTime = _shopModule.GetTimeLeft(_foodEventShopRes);
            if (foodChestLeftTime > 0)
                SendEventNotif(EventNotificationType.FoodChest, (int)foodChestLeftTime);
        }

        // This resource-recovery check runs outside the start-time gate above.
        IslandState islandState = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<IslandObjectsModule>().GetIslandInfo("HomeLocation");
        // A player who has never been on the home island has no state for it.
        if (islandState == null) return;
        // At most one notification is sent, when any renewable home-island object is not alive.
        // Its delay is a random 14400 to 21599 seconds, because Random.Range excludes the int
        // upper bound.
        foreach (var item in islandState.RenewableObjectsTimestamps)
        {
            if (!islandState.Objects[item.Key].IsAlive)
            {
                SendEventNotif(EventNotificationType.ResourcesRecovered, UnityEngine.Random.Range(4 * 3600, 6 * 3600));
                break;
            }
        }

        SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<DailyRewardsModule>().TimeToNextReward();
    }

    private void CancelAllEventNotifs()
    {
        CancelEventNotif(EventNotificationType.EnergyRecovery);
        CancelEventNotif(EventNotificationType.EndTravel);
        CancelEventNotif(EventNotificationType.FoodChest);
        CancelEventNotif(EventNotificationType.ResourcesRecovered);
    }

    /// <summary>
    /// For example, an enum value of 3 yields id 103.
    /// </summary>
    private int GetEventNotifID(EventNotificationType type)
    {
        return 100 + (int)type;
    }

    /// <summary>
    /// A type still within its cooldown is left untouched; otherwise it is marked sent with the
    /// given delay and saved.
    /// </summary>
    public void SendEventNotif(EventNotificationType type, int time)
    {
        EventNotification eventNotification = EventNotifications.Get(type);
        int coolDhown = EventNotifications.GetCoolDown(type);
        if (!eventNotification.InCoolDown(coolDhown))
        {
            eventNotification.SetSended(time);
            EventNotifications.Save(eventNotification, type);
        }
    }

    /// <summary>
    /// Only a notification marked as sent is changed, so canceling an unsent type writes nothing.
    /// </summary>
    public void CancelEventNotif(EventNotificationType type)
    {
        EventNotification eventNotification = EventNotifications.Get(type);
        if (eventNotification.IsSended)
        {
            eventNotification.SetCanceled();
            EventNotifications.Save(eventNotification, type);
        }
    }
}
