/*
 * Saves EventNotification records in PlayerPrefs, one key per notification type. Also maps each
 * type to a cooldown taken from PushConfig definitions and to localized title and description
 * text. Get returns a new, unsent record when nothing is stored, so an absent key never yields
 * null from that path. Types missing from a switch fall back to a cooldown of 60 and a
 * single-space title or description.
 */
using System.Linq;
using ConcreteSharedLogic.src.Items;
using Newtonsoft.Json;
using SharedLogic.ConcreteSharedLogic.src.Items;
using UnityEngine;

public class EventNotifications
{
    /// <summary>
    /// The enum name is appended to this prefix, so each type has its own entry; for example,
    /// EndTravel is stored under notif_EndTravel.
    /// </summary>
    private static string NOTIF_KEY = "notif_";
    
    public static void Save(EventNotification data, EventNotificationType type)
    {
        PlayerPrefs.SetString(NOTIF_KEY + type, JsonConvert.SerializeObject(data));
    }

    public static EventNotification Get(EventNotificationType type)
    {
        var data = PlayerPrefs.GetString(NOTIF_KEY + type, string.Empty);

        if (string.IsNullOrEmpty(data))
            return new EventNotification();

        return JsonConvert.DeserializeObject<EventNotification>(data);
    }

    public static int GetCoolDown(EventNotificationType type)
    {
        // First throws if the required push id is missing from the definitions, and Offset is cast
        // to int.
        var pushes = Definitions.GetAll<PushConfig>();
        
        switch (type)
        {
            case EventNotificationType.EnergyRecovery:
                return (int) pushes.First(c => c.Id == "push_event_EnergyRecovery").Offset;
            
            case EventNotificationType.EndTravel:
                return (int) pushes.First(c => c.Id == "push_event_EndTravel").Offset;

            case EventNotificationType.FoodChest:
                return (int) pushes.First(c => c.Id == "push_event_FoodChest").Offset;
            
            case EventNotificationType.ResourcesRecovered:
                // ResourcesRecovered reads the island renewal push instead of a push_event_ entry.
                return (int) pushes.First(c => c.Id == "push_island_renewal").Offset;
        }

        return 60;
    }

    public static string GetTitle(EventNotificationType type)
    {
        switch (type)
        {
            case EventNotificationType.EndTravel:
                return GameLocalization.Localize("push_end_travel_title");

            case EventNotificationType.EnergyRecovery:
                return GameLocalization.Localize("push_energy_recovery_title");
            
            case EventNotificationType.FoodChest:
                return GameLocalization.Localize("push_food_chest_title");
            
            case EventNotificationType.ResourcesRecovered:
                return GameLocalization.Localize("push_island_renewal_title");
        }

        return " ";
    }
    
    public static string GetDesc(EventNotificationType type)
    {
        switch (type)
        {
            case EventNotificationType.EndTravel:
                return GameLocalization.Localize("push_end_travel_desc");

            case EventNotificationType.EnergyRecovery:
                return GameLocalization.Localize("push_energy_recovery_desc");
            
            case EventNotificationType.FoodChest:
                return GameLocalization.Localize("push_food_chest_desc");
            
            case EventNotificationType.ResourcesRecovered:
                return GameLocalization.Localize("push_island_renewal_desc");
        }

        return " ";
    }
}
