/*
 * Whether a fabrique works; it is serialized as its number, Normal 0 and Broken 1.
 */
namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    public enum FabriqueState
    {
        Normal,
        Broken
    }
}
