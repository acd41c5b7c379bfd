/*
 * Holds the MessagePack-serialized progress of one fabrique: the recipe in progress, production
 * and fuel timestamps, the stopped flag and its state value, with keys 0 to 11 fixing the
 * serialized layout. FurnitureItem is ignored by serialization and resolves the matching furniture
 * definition from FactoryId on demand.
 */
namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    using System.Linq;
    using global::ConcreteSharedLogic.src.Items;
    using MessagePack;
    using global::SharedLogic.ConcreteSharedLogic.src.Items;

    [MessagePackObject]
    public class ConcreteFabriqueState
    {
        [Key(0)]
        public string CurrentReciepeInProgress;

        [Key(1)]
        public int InventoryId;

        [Key(2)]
        public long StartTimeStamp;

        [Key(3)]
        public long EndTimeStamp;

        [Key(4)]
        public long MsToEnd;

        [Key(5)]
        public string FactoryId;

        [Key(6)]
        public long StartFuelTime;

        [Key(7)]
        public long EndFuelTime;

        [Key(8)]
        public long LastCheckedTime;

        [Key(9)]
        public string CurrentFuel;

        [Key(10)]
        public bool IsProgressStoped;

        [Key(11)]
        public FabriqueState StateOfFabrique;

        [IgnoreMember]
        private FurnituresItems _furnitureItem;
        [IgnoreMember]
        public FurnituresItems FurnitureItem
        {
            get
            {
                // The first non-null lookup is cached and reused even if FactoryId changes later,
                // while a null result is not cached, so the lookup runs again on the next read;
                // SingleOrDefault throws if several definitions share the id.
                return _furnitureItem ?? (_furnitureItem = Definitions
                    .GetAll<FurnituresItems>()
                    .SingleOrDefault(c => c.Id == FactoryId));
            }
        }
    }
}
