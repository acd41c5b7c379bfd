/*
 * Gives a one-time starter gift. On the first GetStartGift call, every object returned as a
 * possible drop for each drop id of the special offer config with id "SpecialOfferStarterPack" is
 * mailed with its count. A flag is then set, so later calls return false.
 */
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Items;
using MessagePack;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.Core;
using Definitions = ConcreteSharedLogic.src.Items.Definitions;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    public class ProVersionModule : ModuleBase<ProVersionState>
    {
        public ProVersionModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        public bool GetStartGift()
        {
            if (State.StartGiftSended)
            {
                return false;
            }

            var mailStorage = SharedLogic.Get<MailStorageModule>();
            // First throws InvalidOperationException when no config has that id. The flag is then
            // not set, so a later call tries again.
            var pvConfig =
                Definitions.GetAll<SpecialOfferConfig>().First(s => s.Id == "SpecialOfferStarterPack");
            for (int i = 0; i < pvConfig.DropId.Length; i++)
            {
                string dropID = pvConfig.DropId[i];
                var objects = SharedLogic.Get<DropModule>().GetAllPossibleDrop(dropID);
                foreach (var dropObject in objects)
                {
                    mailStorage.AddItem(dropObject.Id, dropObject.Count, "ProVersionGift");
                }
            }

            State.StartGiftSended = true;
            return true;
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new ProVersionState()
            {
                StartGiftSended = false
            };
        }
    }

    [MessagePackObject()]
    public class ProVersionState
    {
        [Key(0)] public bool StartGiftSended;
    }
}
