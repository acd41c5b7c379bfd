/*
 * MessagePack-serialized drop state: the seed given to every table and the step advanced by each
 * drop.
 */
using System;
using MessagePack;
using SharedLogic.ConcreteSharedLogic;
using SharedLogic.Core;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    [MessagePackObject]
    public sealed class DropState
    {
        [Key(0)]
        public int Seed;
        [Key(1)]
        public UInt64 Step;
    }
}
