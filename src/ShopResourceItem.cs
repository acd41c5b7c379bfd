/*
 * Binds one shop entry's UI to a ShopResource and wires up its buy button. InitShop fills in the
 * localized name, description, icon and reward count, then picks one of two purchase paths: a
 * grant after a rewarded ad, or a grant priced in game money by resource id. Both paths end in
 * BuyItem, which puts the first possible drop of the resource into mail storage. The money path
 * also records the purchase with ShopModule, refreshes the shop when no buys remain and logs a
 * statistic. Button listeners accumulate, so each further InitShop call on the same instance adds
 * another full set of handlers.
 */
using System;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using SimpleUI;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Anal;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using TMPro;
using UnityEngine.Purchasing;

public class ShopResourceItem : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _nameKey;
    [SerializeField] private Text _nameKey2;
    [SerializeField] private TextMeshProUGUI _descriptionKey;
    [SerializeField] private Text _descriptionKey2;
    [SerializeField] private Image _resImage;
    [SerializeField] private TextMeshProUGUI _counter;
    [SerializeField] private Text _buttonTitle;
    [SerializeField] private Button _button;
    [SerializeField] private GameObject _notifObject;

    /// <summary>
    /// Localization keys are built from resource.id plus a suffix; for example, id "ShopResWood"
    /// reads "ShopResWood_nameKey" and "ShopResWood_descriptionKey".
    /// </summary>
    public void InitShop(ShopResource resource)
    {
        _nameKey2.text = GameLocalization.Localize(resource.id  + "_nameKey");
        _descriptionKey2.text = GameLocalization.Localize(resource.id  + "_descriptionKey");
        _resImage.sprite = GameItem.LoadIcon(resource.ImageName + "_icon");
        // The store product is matched by comparing the lowercased InappID with product definition
        // ids. It is read only on the non-ad path, to show the price.
        var product = ShopManagerUI.Instance.allProduct.ToList().Find(x => x.definition.id == (resource.InappID?.ToLower() ?? ""));
        // The counter shows the Count of the first possible drop from the first DropId. BuyItem
        // grants that same entry, so the label matches what is delivered.
        var dropObjects = UnitySharedLogic.Instance.SharedLogic.Get<DropModule>()
            .GetAllPossibleDrop(resource.DropId[0]);
        _counter.text = $"{dropObjects[0].Count}";
        UnitySharedLogic.Instance.SharedLogic.Get<MailStorageModule>();
        
        
        
        {
            // Ad items show the notification marker and grant only from the rewarded-ad completion
            // callback. No money is spent and ShopModule is not told of the purchase.
            if (resource.Ads)
            {
                _notifObject.SetActive(true);
                _buttonTitle.text = GameLocalization.Localize("Watch_ad");
                _button.onClick.AddListener(() =>
                {
                    var money = UnitySharedLogic.Instance.SharedLogic.Get<MoneyModule>();
                    var id = resource.id;
                    Debug.Log("漏网之鱼 resource.id = " + resource.id);
                    // The callback passed here runs BuyItem, then reports the ad view with the
                    // player's current level and the resource id.
                    AdsManager.Instance.ShowRewardedAd(AdsManager.VideoReward.Shop, "shop", () =>
                        {
                            {
                                BuyItem(resource);
                                AnalManager.AdShowFroShop(
                                    UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>().GetLvl()
                                    , resource.id);
                            }
                        }
                    );
                });
            }
            else
            {
                _notifObject.SetActive(false);
                // The label shows the store's localized price string, while the actual charge
                // below is in game money, chosen by resource id.
                _buttonTitle.text = product.metadata.localizedPriceString;
                _button.onClick.AddListener(() =>
                {
                    var money = UnitySharedLogic.Instance.SharedLogic.Get<MoneyModule>();
                    
                    Debug.LogError("shopResource.id :<color=#8FE56E> " + resource.id + "</color>");
                    

                    Debug.Log("GetMoneyAmount = " + money.GetMoneyAmount());
                    // Four ids have fixed game-money prices: bandage 10, medkit 15, wood 5 and
                    // stone 10. SpendMoney gates each one; when it returns false, nothing is
                    // granted and a dialog is shown instead. For example, with 12 money a medkit
                    // fails and wood succeeds.
                    switch (resource.id)
                    {
                    case "ShopResBandage":
                        if (money.SpendMoney(10))
                        {
                            
                           
                            BuyItem(resource);
                            // PurchaseElement runs before BuyCounterLeft, so the remaining count
                            // already includes this purchase. At 0 or below, the whole shop is
                            // rebuilt to show the used-up item.
                            UnitySharedLogic.Instance.SharedLogic.Get<ShopModule>().PurchaseElement(resource);
                            if (UnitySharedLogic.Instance.SharedLogic.Get<ShopModule>().BuyCounterLeft(resource) <= 0)
                                ShopManagerUI.Instance.UpdateShop();
                            UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>()
                                .StoreStatitic(ActionType.ItemBought, resource.id, 1);
                        }
                        else
                        {
                            DialogMgr._Instance.ShowDialog("金币不足！");
                        }
                        break;
                    case "ShopResMedkit":
                        if (money.SpendMoney(15))
                        {
                           
                            BuyItem(resource);
                            UnitySharedLogic.Instance.SharedLogic.Get<ShopModule>().PurchaseElement(resource);
                            if (UnitySharedLogic.Instance.SharedLogic.Get<ShopModule>().BuyCounterLeft(resource) <= 0)
                                ShopManagerUI.Instance.UpdateShop();
                            UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>()
                                .StoreStatitic(ActionType.ItemBought, resource.id, 1);
                        }
                        else
                        {
                            DialogMgr._Instance.ShowDialog("金币不足！");
                        }
                        break;
                    case "ShopResWood":
                        if (money.SpendMoney(5))
                        {
                            
                            BuyItem(resource);
                            UnitySharedLogic.Instance.SharedLogic.Get<ShopModule>().PurchaseElement(resource);
                            if (UnitySharedLogic.Instance.SharedLogic.Get<ShopModule>().BuyCounterLeft(resource) <= 0)
                                ShopManagerUI.Instance.UpdateShop();
                            UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>()
                                .StoreStatitic(ActionType.ItemBought, resource.id, 1);
                        }
                        else
                        {
                            DialogMgr._Instance.ShowDialog("金币不足！");
                        }
                        break;
                    case "ShopResStone":
                        if (money.SpendMoney(10))
                        {
                            
                            BuyItem(resource);
                            UnitySharedLogic.Instance.SharedLogic.Get<ShopModule>().PurchaseElement(resource);
                            if (UnitySharedLogic.Instance.SharedLogic.Get<ShopModule>().BuyCounterLeft(resource) <= 0)
                                ShopManagerUI.Instance.UpdateShop();
                            UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>()
                                .StoreStatitic(ActionType.ItemBought, resource.id, 1);
                        }
                        else
                        {
                            DialogMgr._Instance.ShowDialog("金币不足！");
                        }
                        break;
                    // Any other id goes through the same grant, record and refresh steps without
                    // calling SpendMoney.
                    default:
                        Debug.Log("漏网之鱼2 ： + " + resource.id);
                        BuyItem(resource);
                        UnitySharedLogic.Instance.SharedLogic.Get<ShopModule>().PurchaseElement(resource);
                        if (UnitySharedLogic.Instance.SharedLogic.Get<ShopModule>().BuyCounterLeft(resource) <= 0)
                            ShopManagerUI.Instance.UpdateShop();
                        UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>()
                            .StoreStatitic(ActionType.ItemBought, resource.id, 1);
                        break;
                    }
                });
            }
        }
        
        
        
        
        // This listener is added after the purchase handler, so by UnityEvent invocation order the
        // click sound plays after the purchase logic runs.
        _button.onClick.AddListener(PlayGUISound);
    }

    /// <summary>
    /// DropId must have at least one entry, and its drop list at least one object. The first drop's
    /// Id and Count go to mail storage together with resource.id.
    /// </summary>
    public void BuyItem(ShopResource resource)
    {
        var mailStorageModule = UnitySharedLogic.Instance.SharedLogic.Get<MailStorageModule>();
        var dropObjects = UnitySharedLogic.Instance.SharedLogic.Get<DropModule>()
            .GetAllPossibleDrop(resource.DropId[0]);
        mailStorageModule.AddItem(dropObjects[0].Id,
            dropObjects[0].Count , resource.id);

    }

    private void PlayGUISound()
    {
        MasterAudio.PlaySound("GUI (1)");
    }
}
