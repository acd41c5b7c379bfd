/*
 * Applies an island object config and its island object to an implementer.
 */
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;

namespace IslandGeneration
{
    public interface IIslandObject
    {
        void SetState(IslandObjectConfig config, IslandObject objec);
    }
}
