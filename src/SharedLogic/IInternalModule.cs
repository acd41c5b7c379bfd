namespace SharedLogic {
    /// <summary>
    /// What SharedLogicCore calls on a module to move its state to and from bytes.
    /// </summary>
    internal interface IInternalModule {
        byte[] GetSerializedState();
        void BeforeGetState();
        void SetState(byte[] data);
        void MakeDefaultState();
        void AfterStateSetted();
    }
}
