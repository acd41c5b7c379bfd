namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    /// <summary>
    /// What a furniture piece is: a storage box, a fabrique (oven, factory) or decor.
    /// </summary>
    public enum FurnitureType
    {
        none,
        box,
        mailStorageBox,
        oven,
        factory,
        decor
    }
}
