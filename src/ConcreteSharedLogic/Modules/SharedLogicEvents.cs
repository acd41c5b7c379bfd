/*
 * Event structs for islands, each carrying one island name. The random island module pushes show
 * and deactivate events when an island starts or is switched off.
 */
namespace ConcreteSharedLogic.Modules
{
    public struct IslandShowEvent
    {
        public string IslandName { get; private set; }

        public IslandShowEvent(string island) : this()
        {
            this.IslandName = island;
        }
    }

    public struct IslandDeactivateEvent
    {
        public string IslandName { get; private set; }

        public IslandDeactivateEvent(string island) : this()
        {
            this.IslandName = island;
        }
    }
    public struct IslandReachedEvent
    {
        public string IslandName { get; private set; }

        public IslandReachedEvent(string island) : this()
        {
            this.IslandName = island;
        }
    }
}
