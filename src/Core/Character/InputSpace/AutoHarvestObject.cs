/*
 * Two static lists shared by all code: interactions to harvest and IAutoHarvestInput targets,
 * which PlayerAutoHarvester scans every frame.
 */
using System.Collections.Generic;
using Core.Interactions;

namespace Core.Character.InputSpace
{
    public class AutoHarvestObject
    {
        public static List<AbstractInteraction> Interactions = new List<AbstractInteraction>();
        public static List<IAutoHarvestInput> Inputs = new List<IAutoHarvestInput>();
    }
}
