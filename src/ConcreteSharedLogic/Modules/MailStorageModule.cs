/*
 * Keeps the player's mail storage, a MessagePack list of timed item entries. Public methods build
 * or change entries and then push a MailStorageUpdatedEvent so listeners can refresh. Entries
 * enter the list through the AddItem command and leave it through the RemoveObject command, while
 * counts are edited in place. Expiry is derived from StartTime and lifeTime by GetTimeLeft and
 * applied by CheckAllItems; shop entries, marked by lifeTime -1, are never expired.
 */
using System.Linq;
using Anal;
using SharedLogic;
using SharedLogic.Core;
using SharedLogic.SharedLogic.src.Core;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;

namespace ConcreteSharedLogic.Modules
{
    public class MailStorageModule : ModuleBase<MailStorageObject>
    {
        #region Client&Server

        public MailStorageModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }
        
        #endregion

        #region Server

        /// <summary>
        /// Overwrites StartTime with the current shared time, so a stored entry's start is the
        /// moment it was inserted, whatever the caller set.
        /// </summary>
        [SharedLogicCommand]
        void AddItem(MailObject mailObject)
        {
            mailObject.StartTime = SharedTime.GetTimestamp();
            State.MailObjects.Add(mailObject);
        }
        
        /// <summary>
        /// MailObject defines no Equals, so List.Remove matches by reference and removes only that
        /// exact instance.
        /// </summary>
        [SharedLogicCommand]
        void RemoveObject(MailObject mailObject)
        {
            State.MailObjects.Remove(mailObject);
        }

        /// <summary>
        /// Coins and blackMark go straight to their own modules and create no mail entry. Any other
        /// id becomes a new entry; the default lifetime of 2592000 seconds is 30 days, and -1 marks
        /// a shop entry. isFromLootbox only skips the AnalManager.MailObjectAdded call; the entry
        /// is stored with IsLootBox false either way.
        /// </summary>
        public void AddItem(string itemId, int count, string source, bool isFromLootbox = false, long lifeTime = 2592000L)
        {

            if (itemId == "coins")
            {
                SharedLogic.Get<MoneyModule>().AddMoney((uint)count);
                return;
            }
            
            if (itemId == "blackMark")
            {
                SharedLogic.Get<BlackMarkModule>().AddMark((byte)count);
                return;
            }
            
            var newObj = new MailObject()
            {
                ItemId = itemId,
                Count = new SafeInt(),
                lifeTime = lifeTime,
                StartTime = SharedTime.GetTimestamp(),
                IsFromShop = lifeTime == -1,
                IsLootBox = false,
            };
            newObj.Count.Value = count;
            AddItem(newObj);
            OnMailStorageUpdate();
            if(!isFromLootbox)
                AnalManager.MailObjectAdded(itemId, count, source, SharedLogic.Get<ExperienceModule>().GetLvl());
        }

        public System.Collections.Generic.List<MailObject> GetAllItems()
        {
            return State.MailObjects;
        }

        public void CheckAllItems()
        {
            // Removing an entry shifts the later ones down, so i is decremented to revisit the
            // slot now holding the next entry. One update event is pushed per removed entry.
            for(int i = 0; i < State.MailObjects.Count; i++)
            {
                var item = State.MailObjects[i];
                if (GetTimeLeft(item.StartTime, item.lifeTime) <= 0 && !item.IsFromShop)
                {
                    RemoveItem(item);
                    i--;
                    OnMailStorageUpdate();
                }
            }
        }

        
        public void RemoveItem(MailObject mailObject)
        {
            RemoveObject(mailObject);
            OnMailStorageUpdate();
        }
        
        /// <summary>
        /// Only the first entry with this id is changed. Example: an entry of 5 minus 3 leaves 2;
        /// minus 5 or more removes the entry, and RemoveItem pushes its own update before
        /// returning. An unknown id changes nothing but still pushes an update.
        /// </summary>
        public void RemoveItem(string itemId, int count)
        {
            var needed = State.MailObjects.Where(x => x.ItemId == itemId).FirstOrDefault();
            if (needed != null)
            {
                if (needed.Count.Value - count <= 0)
                {
                    RemoveItem(needed);
                    return;
                }
                else
                {
                    needed.Count.Value -= count;
                }
            }
            OnMailStorageUpdate();
        }

        /// <summary>
        /// Sums counts over every entry with this id, so separate lootbox and plain entries add up;
        /// returns 0 when none match.
        /// </summary>
        public int GetItemCountByID(string itemId)
        {
            var needed = State.MailObjects.Where(x => x.ItemId == itemId);
            var count = 0;
            
            foreach (var stuff in needed)
            {
                count += stuff.Count.Value;
            }

            return count;
        }
        
        
        /// <summary>
        /// Merges into the first existing entry with this id that is flagged IsLootBox. When
        /// isLootbox is false, that lookup never finds the new entries, so repeated calls create
        /// separate entries.
        /// </summary>
        public void AddLootbox(string itemId,int count, string source, bool isLootbox, long lifeTime = 2592000L)
        {
            if (State.MailObjects.Exists(x => x.ItemId == itemId && x.IsLootBox))
            {
                State.MailObjects.Where(x => x.ItemId == itemId && x.IsLootBox).First().Count.Value += count;
            }
            else
            {
                var newObj = new MailObject()
                {
                    ItemId = itemId,
                    Count = new SafeInt(),
                    lifeTime = lifeTime,
                    StartTime = SharedTime.GetTimestamp(),
                    IsFromShop = lifeTime == -1,
                    IsLootBox = isLootbox,
                };
                newObj.Count.Value = count;
                AddItem(newObj);
            }
            OnMailStorageUpdate();
        }

        /// <summary>
        /// Returns -1 for shop entries, kept apart from 0, which means expired.
        /// </summary>
        public long GetTimeLeft(MailObject mailObject)
        {
            if (mailObject.IsFromShop)
                return -1;
            return GetTimeLeft(mailObject.StartTime, mailObject.lifeTime);
        }
        
        /// <summary>
        /// Timestamps are treated as milliseconds, with the duration given in seconds; the result
        /// is whole seconds left, floored. Example: start 1000000, duration 60 gives end 1060000;
        /// at 1030500 this returns 29.
        /// </summary>
        public long GetTimeLeft(long startTime, long itemDurationSec)
        {
            long endTime = startTime + itemDurationSec * 1000;
            long currentTime = SharedTime.GetTimestamp();
            return currentTime >= endTime ? 0 : (endTime - currentTime)/1000;
        }

        public void OnMailStorageUpdate()
        {
            SharedLogic.EventManager.PushEvent(new MailStorageUpdatedEvent());
        }
        #endregion

        #region Sever&Client
        

        /// <summary>
        /// Starts from an empty list, then adds two starter entries through the public AddItem,
        /// which stamps them, pushes updates and reports them with source startState.
        /// </summary>
        protected override void MakeDefaultStateProtected()
        {
            State = new MailStorageObject()
            {
                MailObjects = new System.Collections.Generic.List<MailObject>(),
            };
            AddItem("res_wood", 10, "startState");
            AddItem("res_grass", 4, "startState");
        }

        #endregion
    }
}
