/*
 * Serialized contract maps: Contracts from fabrique id to trade id, and ReversedContracts the
 * inverse, kept in step by the module.
 */
using System.Collections.Generic;
using MessagePack;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    [MessagePackObject]
    public class BrokenFabriquesState
    {
        [Key(0)]
        public Dictionary<int, int> ReversedContracts;
        [Key(1)]
        public Dictionary<int , int> Contracts;
    }
}
