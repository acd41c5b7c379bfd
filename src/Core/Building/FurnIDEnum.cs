namespace Core.Building
{
    /// <summary>
    /// Saved as a byte in FurnitureContainer.ID; each name is the furniture item id and the prefab's
    /// name under Resources/Furnitures. FurnitureModule's default layout fixes 0, 4, 6, 7 and 13.
    /// </summary>
    public enum FurnIDEnum : byte
    {
        furniture_box_copper = 0,
        furniture_box_wood = 1,
        furniture_garden = 4,
        furniture_sawmill = 6,
        furniture_smelter = 7,
        furniture_decor = 13
    }
}
