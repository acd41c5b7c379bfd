/*
 * MessagePack state listing every quest entry under key 0.
 */
using MessagePack;
using System.Collections.Generic;

namespace ConcreteSharedLogic.Modules
{
    [MessagePackObject()]
    public class QuestContainer
    {
        [Key(0)] public List<QuestContainerObj> AllQuests;
    }
}
