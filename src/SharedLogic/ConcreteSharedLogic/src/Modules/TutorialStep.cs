namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    /// <summary>
    /// Tutorial steps in the order the step chain walks them; saves store the numbers.
    /// </summary>
    public enum TutorialStep : byte
    {
        EyeСontrol,
        MoveControl,
        MoveControlToChest,
        OpenContainer,
        GetItemsFromContainer,
        OpenInvetory,
        ItemsEquiping,
        CloseInventory,
        ResourceCollection,
        OpenCraftForAxe,
        CraftAxe,
        CloseCraftAfterAxe,
        Chop,
        War,
        OpenPirateContainer,
        GetPirateLoot,
        Build,
        OpenCraftForBox,
        CraftBox,
        CloseCraftAfterBox,
        BuildChest,
        AutoHarvest,
        Completed
    }
}
