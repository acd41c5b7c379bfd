namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    /// <summary>
    /// A definition placed on island maps; Definitions indexes it by GetId.
    /// </summary>
    public interface IIslandSpawnable
    {
        string GetId();
        string GetPrefabName();
    }
}
