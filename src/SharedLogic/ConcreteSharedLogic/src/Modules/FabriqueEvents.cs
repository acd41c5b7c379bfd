namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    /// <summary>
    /// Pushed when a fabrique is removed and after every UpdateState.
    /// </summary>
    public class FabriquesModuleChangeEvent
    {
    }

    /// <summary>
    /// Pushed when a broken fabrique is set back to Normal.
    /// </summary>
    public class FabriqueStateChangeEvent
    {
    }
}
