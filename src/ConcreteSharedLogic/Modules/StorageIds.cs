namespace ConcreteSharedLogic.Modules
{
    /// <summary>
    /// The fixed storage ids of StoragesModule; registered storages start at 2.
    /// </summary>
    public enum StorageIds
    {
        Player,
        BuildingStorageId
    }
}
