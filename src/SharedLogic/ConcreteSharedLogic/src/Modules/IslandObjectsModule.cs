/*
 * Tracks saved state for each island, the time each island was last left, and one record of the
 * player's death, and links these to storages held by StoragesModule. A death is handled in two
 * steps. RegisterDeath stores a pending PlayerDieInfo. Then either RessurectByBlackLabel spends a
 * mark and drops the record, or RessurectForFree moves every non-empty inventory and equipment
 * slot into a new storage that is kept as the corpse. Island entries are created by
 * RegisterIslandState or RegisterObjectInfo, filled by UpdateObjectInfo, and cleared by
 * RemoveIslandInfo or RemoveIslandObjectsInfo, which also unregister the storages their objects
 * hold. Before saving, islands other than the current scene are offered for removal; after
 * loading, a pending death is resolved for free and an expired corpse is dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using MessagePack;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.Core;
using SharedLogic.SharedLogic.src.Core;
using UnityEngine;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    public class IslandObjectsModule : ModuleBase<IslandObjectState>
    {
        /// <summary>
        /// Ten minutes in milliseconds (10*60*1000 = 600000). It is compared with differences of
        /// SharedTime.GetTimestamp values, so those timestamps are treated as milliseconds. It
        /// serves both as the corpse lifetime and as the delay before an island's saved info may be
        /// reset.
        /// </summary>
        public const long IslandResetTime = 10*60*1000;
        /// <summary>
        /// Invoked first in RegisterDeath. It starts as an empty delegate, so the call has a target
        /// even when nothing has subscribed.
        /// </summary>
        public Action OnDeathRegistration= () => { };

        public IslandObjectsModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        /// <summary>
        /// Stamps the current island as left now and unregisters the storage of any earlier corpse
        /// (InventoryId 0 means no storage). It then replaces DieInfo with a new record that has no
        /// storage and NotFinished set to true, which both resurrection methods require. Only one
        /// death record exists at a time.
        /// </summary>
        internal void RegisterDeath(SharedVector3 coords)
        {
            OnDeathRegistration?.Invoke();
            State.TimeStamps[State.CurrentIsland] = SharedTime.GetTimestamp();
            if (State.DieInfo != null && (State.DieInfo.InventoryId)!=0)
            {
                SharedLogic.Get<StoragesModule>().UnRegisterStorage(State.DieInfo.InventoryId);
            }
            State.DieInfo = null;
            State.DieInfo = new PlayerDieInfo
            {
                InventoryId = 0,
                DieCoords = coords,
                IslandName = State.CurrentIsland,
                TimeStamp = SharedTime.GetTimestamp(),
                NotFinished = true
            };
        }

        /// <summary>
        /// Succeeds only when a death is pending and one black mark can be spent. The || chain
        /// short-circuits, so no mark is spent when no death is pending. On success the record is
        /// dropped: no corpse is created and the items stay with the player.
        /// </summary>
        internal bool RessurectByBlackLabel()
        {
            Debug.Log("Res by black mark "+State.DieInfo);
            if (State.DieInfo==null||!State.DieInfo.NotFinished|| !SharedLogic.Get<BlackMarkModule>().SpendMarks(1))
            {
                return false;
            }
            State.DieInfo = null;
            return true;
        }

        /// <summary>
        /// Does nothing unless a death is pending. Otherwise it clears CurrentIsland, registers a
        /// 50-slot storage for the corpse and moves the player's belongings into it.
        /// </summary>
        internal void RessurectForFree()
        {
            if (State.DieInfo == null||!State.DieInfo.NotFinished)
            {
                return;
            }

            State.CurrentIsland = null;
            var diedInventory = SharedLogic.Get<StoragesModule>().RegisterStorage(50);
            // Next corpse slot to fill. It ends as the number of items moved, so the corpse is
            // packed from slot 0 with no gaps.
            var itemPos = 0;

            var inv = SharedLogic.Get<PlayerInventoryModule>().GetAllElements();
            for (var i = 0; i < inv.Count; i++)
            {
                if (!inv[i].IsEmpty())
                {
                    // Swaps corpse slot itemPos with player inventory slot i of storage 0, only
                    // for non-empty slots. Example: if inventory slots 0 and 3 hold items, they
                    // land in corpse slots 0 and 1.
                    SharedLogic.Get<StoragesModule>().Swap(diedInventory, 0, itemPos++, i);
                }
            }

            
            var state = SharedLogic.Get<EquipmentModule>().GetInfo();
            foreach (var key in SharedLogic.Get<EquipmentModule>().EquipKeys)
            {
                if (!state.GetEquip(key).IsEmpty())
                {
                    // Equipment slots are addressed by the equip key cast to byte, and they
                    // continue filling the corpse after the inventory items.
                    SharedLogic.Get<StoragesModule>().Swap(EquipmentModule.EquipModuleStorageIndex, diedInventory, (byte)key,
                        itemPos++);
                }
            }

            // When nothing was moved, the empty storage is unregistered and the record dropped, so
            // no corpse is left. Otherwise the storage is shrunk to itemPos slots, for example 3
            // after two inventory items and one equipped item. The record is then marked finished,
            // so neither resurrection method accepts it again.
            if (itemPos==0)
            {
                SharedLogic.Get<StoragesModule>().UnRegisterStorage(diedInventory);
                State.DieInfo = null;
            }
            else
            {
                SharedLogic.Get<StoragesModule>().Resize(diedInventory, itemPos);
                State.DieInfo.InventoryId = diedInventory;
                State.DieInfo.NotFinished = false;
            }

            // Items have left the inventory and equipment, so inventory change handling and stat
            // recalculation run, and raft travel is reset.
            SharedLogic.Get<PlayerInventoryModule>().OnBugChange();
            SharedLogic.Get<EquipmentModule>().RecalcStats();
            SharedLogic.Get<RaftTravelModule>().Reset();
        }

        /// <summary>
        /// Seconds left before the corpse expires. Example: a death 4 minutes ago (240000 ms) gives
        /// 600000 - 240000 = 360000 ms, which returns 360. The result is clamped to 0 once ten
        /// minutes have passed, and it is 0 when there is no death record.
        /// </summary>
        public int GetSecondsForCorpAlive()
        {
            if (State.DieInfo==null)
            {
                return 0;
            }

            var time = IslandResetTime - (SharedTime.GetTimestamp() - State.DieInfo.TimeStamp);
            if (time < 0)
            {
                time = 0;
            }

            return (int) (time / 1000);
        }

        /// <summary>
        /// An island other than the raft's current scene is first passed to RemoveIslandInfo, whose
        /// own rules decide whether its info is reset. If the map layout has changed, the saved
        /// object info is wiped. Finally the island becomes current and a Travel statistic is
        /// recorded.
        /// </summary>
        [SharedLogicCommand]
        internal void EnterIsland(string islandName)
        {
            if (SharedLogic.Get<RaftTravelModule>().CurrentSceneName() != islandName)
                RemoveIslandInfo(islandName);

            if (HasAnyIslandObjectHashChanged(islandName))
            {
                Debug.Log("RemoveIslandObjectsInfo " + islandName);
                RemoveIslandObjectsInfo(islandName);
            }

            State.CurrentIsland = islandName;

            SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Travel, islandName, 1);
        }

        /// <summary>
        /// Returns true only when the saved island hash differs from the current map hash and at
        /// least one saved object still present in the map has a different per-object hash. Saved
        /// objects missing from the map are skipped. When the island hashes match, no object is
        /// checked.
        /// </summary>
        internal bool HasAnyIslandObjectHashChanged(string islandName)
        {
            if (State.Info.ContainsKey(islandName) && State.Info[islandName] != null)
            {
                var islandState = State.Info[islandName];
                var islandMap = InslandsMapping.GetMap(islandName);
                if (islandMap.Hash != islandState.Hash)
                {
                    Debug.Log($"old {islandName} hash {islandState.Hash} new hash {islandMap.Hash}");
                    foreach (var islandObject in islandState.Objects.Values)
                    {
                        if (islandMap.Objects.ContainsKey(islandObject.Id))
                        {
                            if (islandObject.Hash != islandMap.Objects[islandObject.Id].ComputeHash())
                            {
                                Debug.Log(
                                    $"for obj {islandObject.Id} old hash {islandObject.Hash} new hash {islandMap.Objects[islandObject.Id].ComputeHash()}");
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Unregisters the storage of each saved object whose InventoryId is above 1, then sets the
        /// entry to null. The key stays, so GetIslandInfo returns null and RegisterIslandState
        /// builds a fresh entry.
        /// </summary>
        internal void RemoveIslandObjectsInfo(string islandName, bool force = false)
        {
            if (State.Info.ContainsKey(islandName) && State.Info[islandName] != null)
            {
                var storages = SharedLogic.Get<StoragesModule>();
                foreach (var child in State.Info[islandName].Objects)
                {
                    var obj = child.Value;
                    if (obj == null)
                        continue;

                    if (obj.InventoryId > 1)
                        storages.UnRegisterStorage(obj.InventoryId);
                }

                State.Info[islandName] = null;
            }
        }

        /// <summary>
        /// HomeLocation is never reset, and a randomly generated island is reset only when force is
        /// set.
        /// </summary>
        internal void RemoveIslandInfo(string islandName, bool force = false)
        {
            var randomGeneretor = SharedLogic.Get<RandomIslandsGeneratorModule>();
            var isRandomIsland = randomGeneretor.IsSceneRandomIsland(islandName);
            if (islandName == "HomeLocation" || isRandomIsland && !force)
            {
                return;
            }

            // Without force, the info is kept only while a corpse lying on this island is younger
            // than IslandResetTime. Example: after dying on island A 3 minutes ago, A's info is
            // kept; after 10 minutes, or for any other island, it is cleared.
            if (!(force || isRandomIsland || State.DieInfo == null || State.DieInfo.IslandName != islandName ||
                  SharedTime.GetTimestamp() - State.DieInfo.TimeStamp >= IslandResetTime)) return;

            Debug.Log($"Removing island info {islandName}");
            var storages = SharedLogic.Get<StoragesModule>();
            if (State.Info.ContainsKey(islandName) && State.Info[islandName] != null)
            {
                foreach (var child in State.Info[islandName].Objects)
                {
                    var obj = child.Value;
                    if (obj == null)
                        continue;

                    if (obj.InventoryId > 1)
                        storages.UnRegisterStorage(obj.InventoryId);
                }
            }

            // A corpse on the removed island goes with it: its storage is unregistered and the
            // death record dropped.
            if (State.DieInfo != null && State.DieInfo.IslandName == islandName)
            {
                storages.UnRegisterStorage(State.DieInfo.InventoryId);
                State.DieInfo = null;
            }

            // Assigning through the indexer adds the key if it is missing, so the island is always
            // left with a null entry.
            State.Info[islandName] = null;
        }

        /// <summary>
        /// Returns null when the island has no entry, the entry is null, or the id has no saved
        /// object.
        /// </summary>
        public IslandObject GetIslandObjectInfo(string islandName, int id)
        {
            var islandInfo = GetIslandInfo(islandName);
            if (islandInfo != null)
            {
                if (!islandInfo.Objects.ContainsKey(id))
                    return null;

                return islandInfo.Objects[id];
            }

            return null;
        }

        public IslandState GetIslandInfo(string islandName)
        {
            if (State.Info.ContainsKey(islandName))
            {
                return State.Info[islandName];
            }

            return null;
        }

        /// <summary>
        /// Creates a fresh state with the given hash when the entry is missing, null, or lacks
        /// renewable timestamps. An existing entry is kept even if its hash differs;
        /// HasAnyIslandObjectHashChanged handles that case.
        /// </summary>
        [SharedLogicCommand]
        internal void RegisterIslandState(string islandName, int islandMapHash)
        {
            if (!State.Info.ContainsKey(islandName))
            {
                State.Info.Add(islandName, IslandState.CreateByHash(islandMapHash));
                return;
            }

            if (State.Info[islandName] == null || State.Info[islandName].RenewableObjectsTimestamps == null)
            {
                State.Info[islandName] = IslandState.CreateByHash(islandMapHash);
            }
        }

        [SharedLogicCommand]
        internal void RegisterObjectInfo(string islandName, int objectIndex, IslandObject islandObject,
            int islandMapHash)
        {
            // Ensures a non-null entry exists, so the indexer below does not hit null.
            RegisterIslandState(islandName, islandMapHash);

            State.Info[islandName].Objects[objectIndex] = islandObject;
        }


        /// <summary>
        /// Expects the island to be registered already, because State.Info[islandName] is indexed
        /// directly. A null object is logged and ignored. For renewable objects the current time is
        /// stored per object index, and the timestamp map is created if it is absent.
        /// </summary>
        [SharedLogicCommand]
        internal void UpdateObjectInfo(string islandName, int objectIndex, IslandObject islandObject,
            bool isRenewable = false)
        {
            if (islandObject == null)
            {
                Debug.LogError($"Trying update null objec {islandName} {objectIndex}");
                return;
            }

            if (State.Info[islandName].Objects.ContainsKey(objectIndex))
            {
                State.Info[islandName].Objects[objectIndex] = islandObject;
            }
            else
            {
                State.Info[islandName].Objects.Add(objectIndex, islandObject);
            }

            if (isRenewable)
            {
                if (State.Info[islandName].RenewableObjectsTimestamps == null)
                {
                    State.Info[islandName].RenewableObjectsTimestamps = new Dictionary<int, long>();
                }

                var timestamps = State.Info[islandName].RenewableObjectsTimestamps;

                if (timestamps.ContainsKey(objectIndex))
                {
                    timestamps[objectIndex] = SharedTime.GetTimestamp();
                }
                else
                {
                    timestamps.Add(objectIndex, SharedTime.GetTimestamp());
                }
            }
        }

        /// <summary>
        /// Records the first exit and stamps the island's exit time, leaving the player on no
        /// island.
        /// </summary>
        [SharedLogicCommand]
        internal void ExitIsland(string islandName)
        {
            State.FirstIslandExited = true;
            State.TimeStamps[islandName] = SharedTime.GetTimestamp();
            State.CurrentIsland = null;
        }

        /// <summary>
        /// Runs CheckCorp first, then offers every island except the raft's current scene to
        /// RemoveIslandInfo without force, so only islands that meet its rules are cleared. The
        /// keys are copied with ToArray because RemoveIslandInfo writes into State.Info, and
        /// changing a Dictionary while enumerating it throws.
        /// </summary>
        protected override void BeforeSerialize()
        {
            var currentIslName = SharedLogic.Get<RaftTravelModule>().CurrentSceneName();
            CheckCorp();
            foreach (var islName in State.Info.Keys.ToArray())
            {
                if (currentIslName != islName)
                    RemoveIslandInfo(islName);
            }
        }

        /// <summary>
        /// Drops the corpse once it is strictly older than IslandResetTime. It is kept if it lies
        /// on HomeLocation, if the player is currently on its island, or if its storage is empty.
        /// </summary>
        internal void CheckCorp()
        {
            if (State.DieInfo != null && State.DieInfo.IslandName != "HomeLocation" &&
                State.CurrentIsland != State.DieInfo.IslandName &&
                !SharedLogic.Get<StoragesModule>().IsEmpty(State.DieInfo.InventoryId)
                && SharedTime.GetTimestamp() - State.DieInfo.TimeStamp > IslandResetTime)
            {
                SharedLogic.Get<StoragesModule>().UnRegisterStorage(State.DieInfo.InventoryId);
                State.DieInfo = null;
            }
        }

        /// <summary>
        /// Gives each non-null island entry a timestamp map if it was loaded without one.
        /// CurrentIsland is then cleared, so a pending death is resolved through RessurectForFree
        /// and CheckCorp runs as if the player is on no island.
        /// </summary>
        protected override void AfterSetState()
        {
            base.AfterSetState();
            foreach (var islState in State.Info)
            {
                if (islState.Value == null)
                {
                    continue;
                }

                if (islState.Value.RenewableObjectsTimestamps == null)
                {
                    islState.Value.RenewableObjectsTimestamps = new Dictionary<int, long>();
                }
            }

            State.CurrentIsland = null;
            if (State.DieInfo != null && State.DieInfo.NotFinished)
            {
                RessurectForFree();
            }

            CheckCorp();
        }
        /// <summary>
        /// DieInfo starts null and FirstIslandExited starts false.
        /// </summary>
        protected override void MakeDefaultStateProtected()
        {
            State = new IslandObjectState
            {
                Info = new Dictionary<string, IslandState>(),
                TimeStamps = new Dictionary<string, long>(),
                CurrentIsland = null
            };
        }

        public PlayerDieInfo GetDieInfo()
        {
            return State.DieInfo;
        }

        internal void SetDieInfoNull()
        {
            State.DieInfo = null;
        }

        public bool IsFirstIslandExitted()
        {
            return State.FirstIslandExited;
        }
    }

    /// <summary>
    /// Saved record for one island: the map hash it was registered with, saved objects by index,
    /// and the last time each renewable object was taken. The MessagePack Key numbers fix the
    /// serialized layout, so they must stay stable for stored data to load.
    /// </summary>
    [MessagePackObject()]
    public class IslandState
    {
        [Key(0)] public int Hash;
        [Key(1)] public Dictionary<int, IslandObject> Objects;

        /// <summary>
        /// Map of ids ->  last took timestamp
        /// </summary>
        [Key(2)] public Dictionary<int, long> RenewableObjectsTimestamps;

        public static IslandState CreateByHash(int hash)
        {
            return new IslandState()
            {
                Hash = hash,
                Objects = new Dictionary<int, IslandObject>(),
                RenewableObjectsTimestamps = new Dictionary<int, long>()
            };
        }
    }
}
