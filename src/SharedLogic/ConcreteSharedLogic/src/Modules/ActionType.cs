namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    /// <summary>
    /// What a statistic counts. Quest and island configs name the values as strings; saves store
    /// the numbers, so the order must not change.
    /// </summary>
    public enum ActionType
    {
        PlayerEnergy,
        Buildings,
        PlayerLevel,
        QuestComplete,
        Travel,
        Interact,
        Use,
        Harvest,
        Get,
        Build,
        Kill,
        Craft,
        SpendEnergy,
        Smelt,
        EventIslandCounter,
        ItemBought,
        SessionCount,
        OfferShow,
        OpenRegion,
        None,
        Equip,
        StartRecipeCraft,
        PrebuildRecovery
    }
}
