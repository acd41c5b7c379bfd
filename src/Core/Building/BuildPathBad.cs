namespace Core.Building
{
    /// <summary>
    /// Saved as a byte in BuildContainer.BuildPath; each name is the prefab's name under
    /// Resources/Builds.
    /// </summary>
    public enum BuildPathBad : byte
    {
        FoundWoodNew,
        WallWoodNew,
        WindowWoodNew,
        DoorWoodNew,
        ColumnWoodNew,
        StairWoodNew,
        HalfWallWoodNew
    }
}
