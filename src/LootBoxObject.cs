using System;
using System.Linq;
using Anal;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Card of one lootbox bundle: its icon, how many lootboxes it holds and its price. Its button
/// closes the window (onBuy) and buys the bundle's product; a paid bundle's lootboxes go to the mail.
/// </summary>
public class LootBoxObject : MonoBehaviour
{
    [SerializeField] private Image _icon;
    [SerializeField] private Text _counter;
    [SerializeField] private Text _cost;
    [SerializeField] private Button _buyButton;

    public void InitLootboxObject(LootboxConfig config, Action onBuy)
    {
        _icon.sprite = GameItem.LoadShopSprite(config.IconName ?? "");
        _counter.text = config.Counter.ToString();
        _cost.text = ShopManagerUI.Instance.allProduct.ToList().Find(x => x.definition.id == (config.InappID ?? "").ToLower()).metadata.localizedPriceString;

        _buyButton.onClick.RemoveAllListeners();
        _buyButton.onClick.AddListener(() => onBuy());
        _buyButton.onClick.AddListener(() => ShopManagerUI.Instance.Purchase(new ShopResource { InappID = config.InappID }, () =>
        {
            var mailStorageModule = UnitySharedLogic.Instance.SharedLogic.Get<MailStorageModule>();
            mailStorageModule.AddLootbox(config.ResID, config.Counter, "LootboxFromShop", true);
            AnalManager.LootboxGet("Shop", config.Id, config.Counter, mailStorageModule.GetItemCountByID(config.ResID));
            ShopManagerUI.Instance.UpdateShop();
        }));
        _buyButton.onClick.AddListener(PlayGUISound);
    }

    private void PlayGUISound()
    {
        MasterAudio.PlaySound("GUI (1)");
    }
}
