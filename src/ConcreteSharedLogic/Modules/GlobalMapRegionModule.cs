/*
 * Tracks which named map regions are active and announces changes through RegionUpdateEvent. Names
 * are plain strings. The default state has one entry per distinct Region of the Island
 * definitions, with only the region named "FirstRegion" active. Lookups use First, so querying or
 * changing an unknown name throws unless the caller checks existence, as SetRegion and
 * ActivateDeactivateRegion do.
 */
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.src.Items;
using MessagePack;
using UnityEngine;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.Core;
using SharedLogic.SharedLogic.src.Core;

namespace ConcreteSharedLogic.Modules
{
    public class GlobalMapRegionModule : ModuleBase<GlobalMapRegionModuleObj> {
        /// <summary>
        /// Enum names are compared as strings with Island.Region values.
        /// </summary>
        public enum Areas {
            Default =0,
            FirstRegion,
            SecondRegion,
        };

        public GlobalMapRegionModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        [SharedLogicCommand]
        void AddRegion(string name, bool isActive)
        {
            Region region = new Region();
            region.RegionName = name;
            region.IsActive = isActive;
            State.AllRegions.Add(region);
        }

        [SharedLogicCommand]
        void ChangeRegionState(string name, bool state)
        {
            State.AllRegions.First(x => x.RegionName == name).IsActive = state;
        }
        
        /// <summary>
        /// Adds the region only when the name is absent. An existing region keeps its state.
        /// </summary>
        public void SetRegion(string name,bool isActive)
        {
            if (!State.AllRegions.Exists(x => x.RegionName == name))
            {
                AddRegion(name,isActive);
            }
        }

        /// <summary>
        /// Throws for an unknown name.
        /// </summary>
        public bool IsRegionActive(string name)
        {
            var region = State.AllRegions.First(x => x.RegionName == name);
            return region.IsActive;
        }

        /// <summary>
        /// The event is pushed only when the region exists. Unknown names are ignored silently.
        /// </summary>
        public void ActivateDeactivateRegion(string name, bool regionState)
        {
            if (State.AllRegions.Exists(x => x.RegionName == name))
            {
                ChangeRegionState(name, regionState);
                OnRegionUpdate();
            }
        }
        
        public void OnRegionUpdate()
        {
            SharedLogic.EventManager.PushEvent(new RegionUpdateEvent());
        }

        protected override void MakeDefaultStateProtected()
        {
           State = new GlobalMapRegionModuleObj()
           {
               AllRegions = new List<Region>()
           };

           var islands = Definitions.GetAll<Island>();
           foreach (var island in islands)
           {
               // Several islands can share a Region. Only the first creates an entry.
               if (!State.AllRegions.Exists(x => x.RegionName == island.Region))
               {
                   State.AllRegions.Add( new Region()
                   {
                       RegionName = island.Region,
                       IsActive = ((GlobalMapRegionModule.Areas.FirstRegion).ToString() == island.Region)
                   });
               }
           }
        }
    }
}
