/*
 * Fills one shop entry for a coin pack from a ShopResource: localized name, description and
 * counter, image, special-offer ribbon and localized price, then wires the button. The three
 * ShopCoins ids grant coins through SDK callbacks. The 250 and 500 packs pay out only after 3 or 5
 * completed callbacks, counted in PlayerPrefs. BuyItem turns the pack's drop table into money.
 * Init can run again on the same object because existing button listeners are cleared first.
 */
using System;
using System.Linq;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GoldContentObject : MonoBehaviour
{
    //Данные ресурса
    [SerializeField] private TextMeshProUGUI _name;
    [SerializeField] private Text _name2;
    [SerializeField] private TextMeshProUGUI _description;
    [SerializeField] private Text _description2;
    [SerializeField] private TextMeshProUGUI _counter;
    [SerializeField] private Text _counter2;
    //Ресурс ленточка
    [SerializeField] private GameObject _ribbonObject;
    [SerializeField] private TextMeshProUGUI _ribbonText;
    [SerializeField] private Text _ribbonText2;
    [SerializeField] private Image _ribbonImage;
    //Ресурс картинка
    [SerializeField] private Image _itemImage;
    //Таймер
    [SerializeField] private TextMeshProUGUI _timer;
    [SerializeField] private TextMeshProUGUI _timer2;
    [SerializeField] private GameObject _timerGameObject;
    //Кнопка
    [SerializeField] private Text _buttonTitle;
    [SerializeField] private Button _button;
    [SerializeField] private GameObject adIcon;

    public void InitGoldResource(ShopResource resource)
    {
        _name2.text = GameLocalization.Localize(resource.id + "_nameKey");
        _description2.text = GameLocalization.Localize(resource.id + "_descriptionKey");
        _itemImage.sprite = GameItem.LoadShopSprite(resource.ImageName??"");

        var counter = GameLocalization.Localize(resource.id + "_counterKey");
        _counter2.text = counter;

        // A matching product must exist in allProduct, since its metadata is read below without a
        // null check.
        MyProduct product = ShopManagerUI.Instance.allProduct.ToList().Find(x => x.definition.id == (resource.InappID.ToLower()??""));

        // Enum.Parse throws on a name not in SpecialOffer; a numeric string parses to any value,
        // which the IsDefined check below rejects.
        var specialOffer = (ShopContentObject.SpecialOffer) Enum.Parse(typeof(ShopContentObject.SpecialOffer), resource.SpecialOffer);
        switch (specialOffer)
        {
            case ShopContentObject.SpecialOffer.HalfPrice:
            case ShopContentObject.SpecialOffer.FirstBuy:
            case ShopContentObject.SpecialOffer.BestOffer:
            // Every defined offer except None shows a ribbon sprite named after the offer string,
            // e.g. HalfPrice_ribbon.
            default:
                if (!Enum.IsDefined(typeof(ShopContentObject.SpecialOffer), specialOffer))
                    throw new ArgumentOutOfRangeException();
                _ribbonImage.sprite = GameItem.LoadShopSprite(resource.SpecialOffer + "_ribbon");
                break;
            case ShopContentObject.SpecialOffer.None:
                _ribbonObject.gameObject.SetActive(false);
                break;
        }
        // Set even when the ribbon is hidden for None.
        _ribbonText2.text = GameLocalization.Localize(specialOffer + "_key");

        _buttonTitle.text = product.metadata.localizedPriceString;
        _button.onClick.RemoveAllListeners();

        // The ad icon marks exactly the three ids handled in the click switch below.
        if (resource.id == "ShopCoins50" ||resource.id == "ShopCoins250"||resource.id == "ShopCoins500")
        {
            adIcon.SetActive(true);
        }
        else
        {
            adIcon.SetActive(false);
        }
        _button.onClick.AddListener(() =>
        {
            // Ids other than these three have no case, so a click only plays the sound.
            switch (resource.id)
            {
                case "ShopCoins50":
                    Singleton<UnityCallSDK>.Instance.CrossMotorbike(() =>
                    {
                        BuyItem(resource);
                        UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.ItemBought,resource.id,1);
                    });
                    break;
                case "ShopCoins250":
               Singleton<UnityCallSDK>.Instance.AddGold250Func(()=>
               { 
                    // The counter starts at 0 when the key is absent: the first callback stores 1
                    // and asks for 2 more, and the third reaches 3, grants the pack and resets to
                    // 0. The ShopCoins500 branch uses the same key.
                    var value = PlayerPrefs.GetInt("PlayerAddExpNum");
                    value++;
                    if (value == 3)
                    {
                        BuyItem(resource);
                        PlayerPrefs.SetInt("PlayerAddExpNum", 0);
                    }
                    else
                    {
                        PlayerPrefs.SetInt("PlayerAddExpNum", value);
                        DialogMgr._Instance.ShowDialog("还需观看"+(3-value)+"次获得");
                    }
               });
                    break;
                case "ShopCoins500":
                    Singleton<UnityCallSDK>.Instance.AddGold500Func(()=>
                { 
                    var value = PlayerPrefs.GetInt("PlayerAddExpNum");
                    value++;
                    // Needs 5 callbacks instead of 3; because the key is shared, a count left over
                    // from the 250 pack carries into this one.
                    if (value == 5)
                    {
                        BuyItem(resource);
                        PlayerPrefs.SetInt("PlayerAddExpNum", 0);
                    }
                    else
                    {
                        PlayerPrefs.SetInt("PlayerAddExpNum", value);
                        DialogMgr._Instance.ShowDialog("还需观看"+(5-value)+"次获得");
                    }
                });
                    break;
            }
        });

        // Added after the purchase listener, so it runs after it on each click.
        _button.onClick.AddListener(PlayGUISound);
        _timerGameObject.SetActive(false);
    }

    private void BuyItem(ShopResource shopResource)
    {
        // Sums Count over every possible drop of the first DropId and credits that as money, so
        // drops of 30 and 20 give 50; DropId needs at least one entry.
        uint gold = 0;
        var items = UnitySharedLogic.Instance.SharedLogic.Get<DropModule>()
            .GetAllPossibleDrop(shopResource.DropId[0]);
        foreach (var drop in items)
        {
            gold += (uint) drop.Count;
        }

        UnitySharedLogic.Instance.SharedLogic.Get<MoneyModule>().AddMoney(gold);
    }
  
    
    void PlayGUISound()
    {
        MasterAudio.PlaySound("GUI (1)");
    }
}
