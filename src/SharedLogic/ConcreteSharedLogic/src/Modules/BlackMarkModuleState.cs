/*
 * Serialized state of BlackMarkModule: the mark count under key 0.
 */
using MessagePack;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    [MessagePackObject]
    public class BlackMarkModuleState
    {
        [Key(0)]
        public SafeByte AmountOfMarks;
    }
}
