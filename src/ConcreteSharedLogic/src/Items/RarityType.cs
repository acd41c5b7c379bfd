namespace ConcreteSharedLogic.src.Items
{
    /// <summary>
    /// Ordered from common to rarest; GameItem.RarityComparer compares the numbers.
    /// </summary>
    public enum RarityType
    {
        common,
        uncommon,
        rare,
        mythical
    }
}
