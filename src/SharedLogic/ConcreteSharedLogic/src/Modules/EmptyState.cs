/*
 * MessagePack object with no fields, so it serializes no data.
 */
using MessagePack;
using SharedLogic.Core;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    [MessagePackObject]
    public class EmptyState
    {
        public EmptyState()
        {
        }

    }
}
