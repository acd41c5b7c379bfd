/*
 * Pop-up that offers a gold pack when a spend fails: a SpendMoneyFalseEvent carries the shortfall
 * into Show, which builds the window. InitWindow keeps only Gold shop resources and prices each
 * one by summing the counts of its first drop's possible items. It then picks the cheapest pack
 * whose total covers the needed money, and falls back to the largest pack when none does. The buy
 * button is rewired on each call, so a completed purchase grants the coins, records the purchase
 * and logs a statistic. The subscription made in Awake is removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using UnityEngine.UI;

public class CoinsShopUI : PopUp
{
    [SerializeField] private Text _windowDescription;
    [SerializeField] private Text _buyButtonText;
    [SerializeField] private Button _buyButton;
    
    void Awake()
    {
        UnitySharedLogic.Instance.SharedLogic.EventManager.SubscribeTo<SpendMoneyFalseEvent>(SpendMoneyFalseHandler);
    }
    
    void OnDestroy()
    {
        UnitySharedLogic.Instance.SharedLogic.EventManager.UnSubscribeTo<SpendMoneyFalseEvent>(SpendMoneyFalseHandler);
    }

    private void SpendMoneyFalseHandler(SpendMoneyFalseEvent eventData)
    {
        Show(eventData.NeededMoney);
    }
    
    public void InitWindow(uint neededMoney)
    {
        var actualMoney = UnitySharedLogic.Instance.SharedLogic.Get<MoneyModule>().GetMoneyAmount();
        
        var shopResources = new List<ShopResource>();
        var allShopResources = Definitions.GetAll<ShopResource>();
        for (int i = 0; i < allShopResources.Count; i++)
        {
            var shopType = allShopResources[i].ShopType;
            // Enum.Parse throws if a resource's ShopType string names no ShopType member.
            var currentType = (ShopManagerUI.ShopType)Enum.Parse(typeof(ShopManagerUI.ShopType), shopType);
            if (currentType == ShopManagerUI.ShopType.Gold)
            {
                shopResources.Add(allShopResources[i]);
            }
        }
        
        var allPossibleDropById = UnitySharedLogic.Instance.SharedLogic.Get<DropModule>();
        ShopResource actualRes = null;
        var maxPrice = 0;
        float maxDrop = float.MinValue;
        // The first resource always beats float.MinValue. Because the test is strict, a tie keeps
        // the earlier resource.
        for (int i = 0; i < shopResources.Count; i++)
        {
            var ownPrice = 0;
            var possibleDrop = allPossibleDropById.GetAllPossibleDrop(shopResources[i].DropId[0]);
            foreach (var drop in possibleDrop)
            {
                ownPrice += drop.Count;
            }
            if (ownPrice > maxDrop)
            {
                maxDrop = ownPrice;
                actualRes = shopResources[i];
                maxPrice = ownPrice;
            }
        }

        
        
        float minDrop = float.MaxValue;
        // Example: with packs worth 100, 500 and 1200 and 300 needed, 500 is chosen. With 2000
        // needed, none qualifies and the 1200 pack picked by the previous loop remains.
        for (int i = 0; i < shopResources.Count; i++)
        {
            var ownPrice = 0;
            var possibleDrop = allPossibleDropById.GetAllPossibleDrop(shopResources[i].DropId[0]);
            foreach (var drop in possibleDrop)
            {
                ownPrice += drop.Count;
            }
            if (ownPrice < minDrop && ownPrice >= neededMoney)
            {
                minDrop = ownPrice;
                actualRes = shopResources[i];
                maxPrice = ownPrice;
            }
        }
        
        // Literal backslash-n sequences in the localized text become real line breaks.
        _windowDescription.text = String.Format(GameLocalization.Localize("you_have_key"), actualMoney, maxPrice).Replace("\\n", "\n");

        var allProducts = ShopManagerUI.Instance.allProduct.ToList();
        // Store products are matched against the resource's in-app id after lowercasing it.
        MyProduct selectedProduct = allProducts.Find(x => x.definition.id == (actualRes.InappID.ToLower() ?? ""));
        
        _buyButtonText.text =
            string.Format(GameLocalization.Localize("buy_for_key"), selectedProduct.metadata.localizedPriceString).Replace("\\n", "\n");

        var shopManager = SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<ShopManagerUI>();
        
        // Clearing listeners first stops repeated calls from stacking several purchase handlers on
        // the same button.
        _buyButton.onClick.RemoveAllListeners();
        _buyButton.onClick.AddListener(() =>
        {
            shopManager.Purchase(actualRes, () =>
            {
                // BuyItem closes the window and adds the same drop total that was computed for
                // pricing.
                BuyItem(actualRes);
                UnitySharedLogic.Instance.SharedLogic.Get<ShopModule>().PurchaseElement(actualRes);  
                UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.ItemBought, actualRes.id, 1);
            });
        });
        
        ShowWindow();
        SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Show<CoinsShopUI>();
    }
    
    private void BuyItem(ShopResource shopResource)
    {
        DisableWindow();
        var allPossibleDropById = UnitySharedLogic.Instance.SharedLogic.Get<DropModule>();
        
        var count = 0;
        var possibleDrop = allPossibleDropById.GetAllPossibleDrop(shopResource.DropId[0]);
        foreach (var drop in possibleDrop)
        {
            count += drop.Count;
        }

        // The summed drop count is cast to uint before it is credited.
        UnitySharedLogic.Instance.SharedLogic.Get<MoneyModule>().AddMoney((uint)count);
    }

    public void Show(uint neededMoney)
    {
        InitWindow(neededMoney);
    }
}
