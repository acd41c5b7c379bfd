namespace Core.Building
{
    /// <summary>
    /// Saved as a byte in BuildContainer.BuildPath; each name is the prefab's name under
    /// Resources/Builds. BuildModule's default layout stores its root foundations as 2, the half
    /// walls that carry a floor at half height as 3, and full-height walls as 5 and 6.
    /// </summary>
    public enum BuildPathBad : byte
    {
        ColumnWoodNew,
        StairWoodNew,
        FoundWoodNew,
        HalfWallWoodNew,
        DoorWoodNew,
        WallWoodNew,
        WindowWoodNew
    }
}
