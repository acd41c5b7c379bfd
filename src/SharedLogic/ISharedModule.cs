namespace SharedLogic {
    /// <summary>
    /// Marks a module type; ConcreteSLCreater finds the modules by it.
    /// </summary>
    public interface ISharedModule {
    }
}
