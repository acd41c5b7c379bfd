/// <summary>
/// Notification kinds, numbered zero to three in their declared order.
/// </summary>
public enum EventNotificationType
{
    EnergyRecovery,
    EndTravel,
    FoodChest,
    ResourcesRecovered
}
