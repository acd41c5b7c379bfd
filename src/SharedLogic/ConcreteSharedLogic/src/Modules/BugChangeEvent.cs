using ConcreteSharedLogic.src.Modules;
using ConcreteSharedLogic.src.Items;
using MessagePack;
using SharedLogic.Events;
using SharedLogic.Core;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    //EVENT
    public class BugChangeEvent
    {
        
    }
}
