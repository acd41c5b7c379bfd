using System;
using System.Linq;
using ConcreteSharedLogic.src.Items;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Card of one lootbox bundle: its icon, how many lootboxes it holds and its price.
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
        _buyButton.onClick.AddListener(PlayGUISound);
    }

    private void PlayGUISound()
    {
        MasterAudio.PlaySound("GUI (1)");
    }
}
