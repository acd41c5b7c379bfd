using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using Store;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shop screen: one card per shop resource under the tab named by its ShopType, and the mail rows
/// under the Mail tab. The cards are rebuilt each time the shop is shown.
/// </summary>
public class ShopManagerUI : MonoBehaviour
{
    public enum ShopType
    {
        Best,
        Gold,
        BlackMark,
        Mail,
        Resources,
        Exp
    }

    public static ShopManagerUI Instance;

    [SerializeField] private ShopContents _shopContents;
    [SerializeField] private Button _closeButton;
    [SerializeField] private BuyWindowUIBase _buyWindowUI;
    [SerializeField] private ShopContentObject _contentObjectPrefab;
    [SerializeField] private ShopResourceItem _resourceItemPrefab;
    [SerializeField] private GoldContentObject _goldContentPrefab;
    [SerializeField] private BlackMarkContentObject _blackMarkContentPrefab;
    [SerializeField] private ExpContentObject _expContentPrefab;
    [SerializeField] private MailShopObject _mailObjectPrefab;

    /// <summary>
    /// Buy window of the lootbox packs; it also opens the lootboxes waiting in the mail.
    /// </summary>
    public BuyWindowUIBase LootboxBuyWindowUI;

    /// <summary>
    /// The store's products as it knows them now.
    /// </summary>
    public IEnumerable<MyProduct> allProduct => SingletonMonoBehaviour<StoreManager>.Instance.StoreController.products.all
        .Select(x => new MyProduct {definition = x.definition, metadata = x.metadata, receipt = x.receipt});

    /// <summary>
    /// Set in Awake, so cards can read the products while the preloaded shop is still hidden.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        _closeButton.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
            MasterAudio.PlaySound("GUI (1)");
        });
    }

    private void OnEnable()
    {
        UpdateShop();
    }

    public void UpdateShop()
    {
        foreach (ShopType type in Enum.GetValues(typeof(ShopType)))
        {
            var content = _shopContents.GetShopContent(type);
            for (var i = 0; i < content.childCount; i++)
            {
                Destroy(content.GetChild(i).gameObject);
            }
        }

        var shopModule = UnitySharedLogic.Instance.SharedLogic.Get<ShopModule>();
        var specialOfferModule = UnitySharedLogic.Instance.SharedLogic.Get<SpecialOfferModule>();
        var activeOffers = specialOfferModule.GetActveOffersIds();
        var offerConfigs = Definitions.GetAll<SpecialOfferConfig>();

        foreach (var resource in Definitions.GetAll<ShopResource>().OrderBy(x => x.ShopOrder))
        {
            var type = (ShopType) Enum.Parse(typeof(ShopType), resource.ShopType);
            var content = _shopContents.GetShopContent(type);
            var buyWindowUI = resource.IsLootbox ? LootboxBuyWindowUI : _buyWindowUI;

            // Offers are shown while active and marked InShop; other resources while enabled and
            // not sold out.
            if (resource.IsSpecialOffer)
            {
                if (activeOffers.Contains(resource.id) && offerConfigs.First(x => x.Id == resource.id).InShop)
                {
                    var offerObject = Instantiate(_contentObjectPrefab, content, false);
                    offerObject.Init(resource, buyWindowUI, specialOfferModule.BuyCountLeft(resource.id));
                    offerObject.InitAsSpecialOffer(resource.id);
                }

                continue;
            }

            if (!resource.Enabled || !shopModule.CanBuyCounter(resource))
            {
                continue;
            }

            switch (type)
            {
                case ShopType.Best:
                    Instantiate(_contentObjectPrefab, content, false).Init(resource, buyWindowUI, shopModule.BuyCounterLeft(resource));
                    break;
                case ShopType.Gold:
                    Instantiate(_goldContentPrefab, content, false).InitGoldResource(resource);
                    break;
                case ShopType.BlackMark:
                    Instantiate(_blackMarkContentPrefab, content, false).InitGoldResource(resource);
                    break;
                case ShopType.Resources:
                    Instantiate(_resourceItemPrefab, content, false).InitShop(resource);
                    break;
                case ShopType.Exp:
                    Instantiate(_expContentPrefab, content, false).InitExpResource(resource);
                    break;
            }
        }

        var mailStorageModule = UnitySharedLogic.Instance.SharedLogic.Get<MailStorageModule>();
        mailStorageModule.CheckAllItems();
        foreach (var mailObject in mailStorageModule.GetAllItems())
        {
            Instantiate(_mailObjectPrefab, _shopContents.GetShopContent(ShopType.Mail), false).InitItem(mailObject, UpdateShop);
        }

        _shopContents.UpdateNotifiers();
    }

    public void ShowContent(ShopType type)
    {
        _shopContents.ShowContent(type);
    }

    /// <summary>
    /// The chest tiles are paid with the coins their label names (ShopContentObject), refused when
    /// short; an ad resource is paid with a rewarded ad, any other with its in-app product through
    /// the store; onSuccess runs only when the coins, the store or the ad report success.
    /// </summary>
    public void Purchase(ShopResource resource, Action onSuccess)
    {
        if (resource.id == "ShopAppChest" || resource.id == "ShopAppChestFood")
        {
            if (UnitySharedLogic.Instance.SharedLogic.Get<MoneyModule>().SpendMoney(resource.id == "ShopAppChest" ? 1u : 10u))
            {
                onSuccess();
            }
            else
            {
                DialogMgr._Instance.ShowDialog("金币不足！");
            }

            return;
        }

        if (resource.Ads)
        {
            AdsManager.Instance.ShowRewardedAd(AdsManager.VideoReward.Shop, "shop", onSuccess, resource.id);
            return;
        }

        var storeManager = SingletonMonoBehaviour<StoreManager>.Instance;
        storeManager.OnPurchaseComplete = onSuccess;
        storeManager.Purchase((resource.InappID ?? "").ToLower());
    }
}
