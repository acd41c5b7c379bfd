namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    /// <summary>
    /// Marks an item that can be used from the inventory or the fast slot.
    /// </summary>
    public interface IUsable
    {
    }
}
