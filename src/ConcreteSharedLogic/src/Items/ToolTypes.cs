namespace ConcreteSharedLogic.src.Items
{
    /// <summary>
    /// The kind of tool a ChopInteraction asks for.
    /// </summary>
    public enum ToolTypes
    {
        None,
        Axe,
        Pickaxe
    }
}
