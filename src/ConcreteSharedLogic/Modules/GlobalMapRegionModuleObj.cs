/*
 * MessagePack state holding the list of all map regions under key 0.
 */
using MessagePack;
using System.Collections.Generic;

namespace ConcreteSharedLogic.Modules
{
    [MessagePackObject()]
    public class GlobalMapRegionModuleObj
    {
        [Key(0)] public List<Region> AllRegions;
    }
}
