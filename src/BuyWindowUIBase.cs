/*
 * Fills a pop-up with a shop pack and wires its main button. In Show, a store lootbox pack goes to
 * LootboxShopUI, and any other pack runs the purchase with Buy as its callback. Buy records the
 * purchase, mails the items or lootboxes, runs the end action and refreshes the shop. OpenFromMail
 * wires the button to Open instead. Fill is shared by both paths and adds rows and listeners
 * without clearing them, so Reset must run first; OpenFromMail does this itself, but Show does
 * not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Anal;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.Reward;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Window with a shop pack's art, contents and price. A bought pack goes to the mail: its items,
/// or for a lootbox pack the lootbox, which OpenFromMail later opens into items.
/// </summary>
public class BuyWindowUIBase : PopUp
{
    [SerializeField] private Text _name;
    [SerializeField] private Text _description;
    [SerializeField] private Image _image;
    [SerializeField] private Image _ribbon;
    [SerializeField] private Text _ribbonText;
    [SerializeField] private Transform _contentTransform;
    [SerializeField] private ResourceUIElement _contentPrefab;
    [SerializeField] private Text _buttonText;
    [SerializeField] private Button _button;
    [SerializeField] private Button _closeButton;

    private Action _endAction;

    /// <summary>
    /// Clears the last pack's contents, listeners and end action.
    /// </summary>
    public void Reset()
    {
        // Destroy takes effect at the end of the frame, so childCount stays fixed during the loop
        // and every child is reached.
        for (var i = 0; i < _contentTransform.childCount; i++)
        {
            Destroy(_contentTransform.GetChild(i).gameObject);
        }

        _endAction = null;
        _button.onClick.RemoveAllListeners();
        // The close button is rewired each time, so it holds exactly one close listener and one
        // sound listener.
        _closeButton.onClick.RemoveAllListeners();
        _closeButton.onClick.AddListener(DisableWindow);
        _closeButton.onClick.AddListener(PlayGUISound);
    }

    public void Show(ShopResource resource, Sprite ribbon, string ribbonText)
    {
        Fill(resource, ribbon, ribbonText);
        // The price comes from the store product whose id equals the lowercased InappID, with null
        // treated as empty; if no product matches, Find returns null and reading metadata throws.
        _buttonText.text = resource.Ads
            ? GameLocalization.Localize("Watch_ad")
            : ShopManagerUI.Instance.allProduct.ToList().Find(x => x.definition.id == (resource.InappID ?? "").ToLower()).metadata.localizedPriceString;
        // A lootbox pack sold in the store lets the player choose how many lootboxes to buy.
        if (resource.IsLootbox && !resource.Ads)
        {
            // DisableWindow is handed to the chooser as its callback.
            _button.onClick.AddListener(() => SimpleUI.SimpleUI.Instance.GetOrCreate<LootboxShopUI>().InitWindow(resource, DisableWindow));
        }
        else
        {
            // Buy is passed as the purchase callback, so mailing happens only when ShopManagerUI
            // calls it back.
            _button.onClick.AddListener(() => ShopManagerUI.Instance.Purchase(resource, () => Buy(resource)));
        }
        _button.onClick.AddListener(PlayGUISound);
        ShowWindow();
    }

    /// <summary>
    /// Runs after a successful purchase; Reset clears it.
    /// </summary>
    public void SetEndAction(Action action)
    {
        _endAction = action;
    }

    public void OpenFromMail(ShopResource resource)
    {
        Reset();
        // A null ribbon sprite hides the ribbon object in Fill.
        Fill(resource, null, string.Empty);
        _buttonText.text = GameLocalization.Localize("open_key");
        _button.onClick.AddListener(() => Open(resource));
        _button.onClick.AddListener(PlayGUISound);
        ShowWindow();
    }

    private void Fill(ShopResource resource, Sprite ribbon, string ribbonText)
    {
        _name.text = GameLocalization.Localize(resource.id + "_nameKey");
        // Localized texts hold line breaks as the two characters backslash and n; these become
        // real newlines.
        _description.text = GameLocalization.Localize(resource.id + "_descriptionKey").Replace("\\n", "\n");
        _image.sprite = GameItem.LoadShopSprite(resource.ImageName ?? "");
        _ribbon.sprite = ribbon;
        _ribbon.gameObject.SetActive(ribbon != null);
        _ribbonText.text = ribbonText;

        // Only the first drop id's possible drops are listed here, while Buy and Open use every
        // drop id.
        foreach (var drop in UnitySharedLogic.Instance.SharedLogic.Get<DropModule>().GetAllPossibleDrop(resource.DropId[0]))
        {
            // When the drop id has no GameItem definition, null is passed as the rarity icon.
            Instantiate(_contentPrefab, _contentTransform, false).Init(GameItem.LoadIcon(drop.Id + "_icon"), drop.Count.ToString(), Definitions.TryGet<GameItem>(drop.Id)?.LoadRarityIcon());
        }
    }

    /// <summary>
    /// An ad pack restarts its refresh timer; a pack's items are every possible drop of each of its
    /// drop ids.
    /// </summary>
    private void Buy(ShopResource resource)
    {
        var shopModule = UnitySharedLogic.Instance.SharedLogic.Get<ShopModule>();
        if (resource.Ads)
        {
            shopModule.WatchAdElement(resource);
        }
        else
        {
            shopModule.PurchaseElement(resource);
        }

        var mailStorageModule = UnitySharedLogic.Instance.SharedLogic.Get<MailStorageModule>();
        if (resource.IsLootbox)
        {
            // The lootbox config is found by sharing its Id with the resource id; First throws if
            // none matches.
            var lootboxConfig = Definitions.GetAll<LootboxConfig>().First(x => x.Id == resource.id);
            // Counter lootboxes of ResID are mailed, and the analytics call then reports the new
            // mail count of ResID.
            mailStorageModule.AddLootbox(lootboxConfig.ResID, lootboxConfig.Counter, "LootboxFromShop", true);
            AnalManager.LootboxGet("Shop", lootboxConfig.Id, lootboxConfig.Counter, mailStorageModule.GetItemCountByID(lootboxConfig.ResID));
        }
        else
        {
            foreach (var dropId in resource.DropId)
            {
                foreach (var drop in UnitySharedLogic.Instance.SharedLogic.Get<DropModule>().GetAllPossibleDrop(dropId))
                {
                    mailStorageModule.AddItem(drop.Id, drop.Count, resource.id);
                }
            }
        }

        UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.ItemBought, resource.id, 1);
        // The end action runs before the window closes and the shop refreshes.
        _endAction?.Invoke();
        DisableWindow();
        ShopManagerUI.Instance.UpdateShop();
    }

    /// <summary>
    /// Takes one lootbox out of the mail and mails what its drops roll.
    /// </summary>
    private void Open(ShopResource resource)
    {
        var lootboxConfig = Definitions.GetAll<LootboxConfig>().First(x => x.Id == resource.id);
        var mailStorageModule = UnitySharedLogic.Instance.SharedLogic.Get<MailStorageModule>();
        // With no lootbox left in the mail, the click changes nothing.
        if (mailStorageModule.GetItemCountByID(lootboxConfig.ResID) <= 0)
        {
            return;
        }

        mailStorageModule.RemoveItem(lootboxConfig.ResID, 1);
        var loot = new Dictionary<string, int>();
        foreach (var dropId in resource.DropId)
        {
            // GetDrop is called once per drop id, unlike Fill, which lists all possible drops.
            foreach (var item in UnitySharedLogic.Instance.SharedLogic.Get<DropModule>().GetDrop(dropId).Items)
            {
                mailStorageModule.AddItem(item.ID, item.Count, "Lootbox", true);
                // Counts are summed by id for the reward window: two drops of one id with counts 3
                // and 2 give 5.
                loot[item.ID] = loot.TryGetValue(item.ID, out var count) ? count + item.Count : item.Count;
            }
        }

        DisableWindow();
        // The reward window gets an empty close callback.
        SimpleUI.SimpleUI.Instance.GetOrCreate<RewardWindow>().ShowReward(
            GameLocalization.Localize(resource.id + "_nameKey"),
            GameLocalization.Localize(resource.id + "_descriptionKey"),
            GameItem.LoadShopSprite(lootboxConfig.IconName ?? ""),
            loot,
            () => { });
        ShopManagerUI.Instance.UpdateShop();
    }

    private void PlayGUISound()
    {
        MasterAudio.PlaySound("GUI (1)");
    }
}
