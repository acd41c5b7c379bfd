/*
 * Keeps the placed furniture as an array of containers. Each container holds a position, a
 * rotation, a byte type ID and an IntID linking it to a record in another module. The default
 * state creates five containers. It registers fabriques in FabriquesModule for three of them,
 * leaves one unlinked with IntID 0, and registers a storage in StoragesModule for the fifth,
 * pre-filled with starting items. Reset rebuilds this default, so each reset registers new
 * fabrique and storage records.
 */
using System;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using MessagePack;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using UnityEngine;

namespace ConcreteSharedLogic.Modules
{
    [Serializable]
    [MessagePackObject]
    public class FurnitureContainer
    {
        [Key(0)] public SharedVector3 LocalPosition;
        /// <summary>
        /// Furniture type, which GetContainersCount matches against.
        /// </summary>
        [Key(1)] public byte ID;
        [Key(2)] public SharedVector3 LocalRotation;
        /// <summary>
        /// Id returned by FabriquesModule.RegisterNew or StoragesModule.RegisterStorage, or 0 when
        /// nothing is linked.
        /// </summary>
        [Key(3)] public int IntID;
    }

    [Serializable]
    [MessagePackObject]
    public class FurnitureContainers
    {
        [Key(0)] public FurnitureContainer[] Containers;
    }

    public class FurnitureModule : ModuleBase<FurnitureContainers>
    {
        public FurnitureModule(SharedLogicCore sharedLogic) : base(sharedLogic) {
            
        }

        [SharedLogicCommand]
        internal void SetContainers(FurnitureContainer[] containers)
        {
            State.Containers = containers;
        }
        
        [SharedLogicCommand]
        internal void Reset()
        {
            MakeDefaultStateProtected();
        }
        
        public FurnitureContainer[] GetContainers()
        {
            return State.Containers;
        }

        /// <summary>
        /// Linear count of containers whose type ID equals id. It returns 0 when there is no match.
        /// </summary>
        public int GetContainersCount(byte id)
        {
            var count = 0;
            for (int i = 0; i != State.Containers.Length; i++)
            {
                if (State.Containers[i].ID == id)
                {
                    count++;
                }
            }

            return count;
        }
        
        protected override void MakeDefaultStateProtected()
        {
            // Five slots. Entries 1 to 4 stay null until they are assigned below.
            FurnitureContainer[] furnitureContainers = { new FurnitureContainer(), null, null, null, null };

            furnitureContainers[0].LocalPosition = SharedVector3.FromFloats(191.9371f, 14.24f, 104.4664f);
            furnitureContainers[0].LocalRotation = SharedVector3.FromFloats(0, 110.5529f, 0);
            furnitureContainers[0].ID = 7;
            furnitureContainers[0].IntID = SharedLogic.Get<FabriquesModule>().RegisterNew("furniture_smelter",FabriqueState.Broken);
            
            furnitureContainers[1] = new FurnitureContainer();
            furnitureContainers[1].LocalPosition = SharedVector3.FromFloats(191.2349f, 12.57f, 102.5937f);
            furnitureContainers[1].LocalRotation = SharedVector3.FromFloats(0, 110.5529f, 0);
            furnitureContainers[1].ID = 6;
            furnitureContainers[1].IntID = SharedLogic.Get<FabriquesModule>().RegisterNew("furniture_sawmill", FabriqueState.Broken);

            furnitureContainers[2] = new FurnitureContainer();
            furnitureContainers[2].LocalPosition = SharedVector3.FromFloats(192.6393f , 12.59f, 106.3391f);
            furnitureContainers[2].LocalRotation = SharedVector3.FromFloats(0, 200.5529f, 0);
            furnitureContainers[2].ID = 13;
            // This container has no linked fabrique or storage.
            furnitureContainers[2].IntID=0;

            furnitureContainers[3] = new FurnitureContainer();
            furnitureContainers[3].LocalPosition = SharedVector3.FromFloats(196.2678f, 12.68f, 101.7747f);
            furnitureContainers[3].LocalRotation = SharedVector3.FromFloats(0, 200.5529f, 0);
            furnitureContainers[3].ID = 4;
            furnitureContainers[3].IntID = SharedLogic.Get<FabriquesModule>().RegisterNew("furniture_garden",FabriqueState.Normal);

            furnitureContainers[4] = new FurnitureContainer();
            furnitureContainers[4].LocalPosition = SharedVector3.FromFloats(199.6616f, 12.565f, 107.9781f);
            furnitureContainers[4].LocalRotation = SharedVector3.FromFloats(0, 200.5529f, 0);
            furnitureContainers[4].ID = 0;    
            // The storage size comes from the slot count of the copper box definition. The item
            // ids below are added to it as starting contents.
            StoragesModule modules = SharedLogic.Get<StoragesModule>();
            int localId = modules.RegisterStorage(Definitions.Get<FurnituresItems>("furniture_box_copper").Slots);
            modules.Add(localId,"firearm_handmade_pistol_iron",1,0,1F);
            modules.Add(localId,"armor_hat_copper",1,0,1F);
            modules.Add(localId,"armor_shirt_copper",1,0,1F);
            modules.Add(localId,"armor_pants_copper",1,0,1F);
            modules.Add(localId,"armor_boots_copper",1,0,1F);
            modules.Add(localId,"food_meat_fried",10,0,1F);
            modules.Add(localId,"res_scrap_copper",5,0,1F);
            modules.Add(localId,"res_rope",5,0,1F);
            furnitureContainers[4].IntID = localId; 

            // State is assigned only after every linked record has been registered.
            State = new FurnitureContainers() {
                Containers = furnitureContainers
            };
        }
    }
}
