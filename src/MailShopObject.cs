/*
 * Renders one mail entry with its localized name, icon, count and remaining time, and picks which
 * action button to show. Lootboxes get an open button that leads to the lootbox purchase window,
 * and quest items get no button. Everything else gets a take button that removes the mail, moves
 * its items into the inventory and reports through the caller's callback, mailing back any
 * difference the inventory reports.
 */
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SimpleUI.YesNoDialog;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MailShopObject : MonoBehaviour
{
    [SerializeField]
    private TMPro.TextMeshProUGUI _itemName;

    [SerializeField]
    private Text _itemName2;

    [SerializeField]
    private Image _itemImage;

    [SerializeField]
    private TMPro.TextMeshProUGUI _itemCounter;

    [SerializeField]
    private TMPro.TextMeshProUGUI _timeLeft;

    [SerializeField]
    private Text _timeLeft2;

    [SerializeField]
    private GameObject _timer;

    [SerializeField]
    private Button _getButton;

    [SerializeField]
    private Button _openButton;

    private MailStorageModule _mailStorageModule;

    public Button GetButton
    {
        get { return _getButton; }
    }

    private bool IsQuestItem(string id)
    {
        QuestItemDef def = Definitions.TryGet<QuestItemDef>(id);
        return def != null;
    }

    public void InitItem(MailObject mailObject, System.Action takeAction)
    {
        // Cached here because the button handler and AddItems use it after InitItem returns.
        _mailStorageModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<MailStorageModule>();

        _itemName2.text = GameLocalization.Localize(mailObject.ItemId + "_key");
        _itemCounter.text = mailObject.Count.Value.ToString();

        _itemImage.sprite = GameItem.LoadIcon(mailObject.ItemId + "_icon");

        // The timer is hidden for mail that came from the shop, though the time text is still
        // filled in.
        _timer.SetActive(!mailObject.IsFromShop);
        // The quotient is split as minutes: days from whole 1440-minute blocks, hours from the
        // remainder over 60, and minutes last. For whole numbers, 1570 gives 1天2时10分.
        var time = _mailStorageModule.GetTimeLeft(mailObject) / 60;
        var d = time / 60 / 24;
        var h = time % 1440 / 60;
        var m = time % 1440 % 60;
        _timeLeft2.text = $"{d}天{h}时{m}分";

        if (mailObject.IsLootBox)
        {
            Debug.Log(mailObject.ItemId);
            // First throws if no lootbox config has this ResID, or if no shop resource matches
            // that config's Id.
            var correctConfig = Definitions.GetAll<LootboxConfig>().First(x => x.ResID == mailObject.ItemId);
            var correctShopConfig = Definitions.GetAll<ShopResource>().First(x => x.id == correctConfig.Id);
            _getButton.gameObject.SetActive(false);
            _openButton.gameObject.SetActive(true);
            // Listeners are cleared before adding, so initializing the same row again does not
            // stack handlers.
            _openButton.onClick.RemoveAllListeners();

            _openButton.onClick.AddListener(delegate
            {
                ShopManagerUI.Instance.LootboxBuyWindowUI.OpenFromMail(correctShopConfig);
            });
        }
        else
        {
            // Quest items show neither button, so they cannot be taken from this row.
            if (IsQuestItem(mailObject.ItemId))
            {
                _getButton.gameObject.SetActive(false);
                _openButton.gameObject.SetActive(false);
            }
            else
            {
                _getButton.onClick.RemoveAllListeners();
                _getButton.onClick.AddListener(delegate
                {
                    // Removal comes before the inventory add, and AddItems may then put a
                    // remainder back as a new mail.
                    _mailStorageModule.RemoveItem(mailObject);
                    AddItems(mailObject);
                    takeAction();
                    PlayGUISound();
                });
                _getButton.gameObject.SetActive(true);
                _openButton.gameObject.SetActive(false);
            }
        }
    }

    private void AddItems(MailObject mailObject)
    {
        int left = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<PlayerInventoryModule>().Add(mailObject.ItemId, mailObject.Count.Value, 0, 1f);
        Anal.AnalManager.MailObjectGet(mailObject.ItemId, left, mailObject.Count.Value - left,
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<ExperienceModule>().GetLvl());
        // Whenever Add returns anything but the full count, the difference is re-mailed with the
        // original time left and a notice dialog opens. For example, a count of 10 with a return
        // of 7 sends 3 back under "notEnougSpace".
        if (left != mailObject.Count.Value)
        {
            _mailStorageModule.AddItem(mailObject.ItemId, mailObject.Count.Value - left, "notEnougSpace", false, _mailStorageModule.GetTimeLeft(mailObject));
            YesNoDialog.Show(GameLocalization.Localize("not_enough_space_title_key"),
                GameLocalization.Localize("not_enough_space_description_key"),
                GameLocalization.Localize("ok_key"));
        }
    }

    private void PlayGUISound()
    {
        MasterAudio.PlaySound("GUI (1)");
    }
}
