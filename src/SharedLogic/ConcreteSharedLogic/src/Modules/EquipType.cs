namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    /// <summary>
    /// Equipment slots; each value is the index of its stack in the equipment storage, so the
    /// values stay contiguous from 0.
    /// </summary>
    public enum EquipType : byte
    {
        helm,
        shirt,
        pants,
        boots,
        weapon = 4,
        fastslot = 5,
        bag = 6
    }
}
