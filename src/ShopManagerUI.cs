using System;
using System.Collections.Generic;
using ConcreteSharedLogic.src.Items;
using UnityEngine;

public class ShopManagerUI : MonoBehaviour
{
    public enum ShopType
    {
        Best,
        Gold,
        BlackMark,
        Mail
    }

    public static ShopManagerUI Instance;
    public IEnumerable<MyProduct> allProduct;
    public BuyWindowUIBase LootboxBuyWindowUI;
    public void UpdateShop() { throw new System.NotImplementedException(); }
    public void ShowContent(ShopType type) { throw new System.NotImplementedException(); }
    public void Purchase(ShopResource resource, Action onSuccess) { throw new System.NotImplementedException(); }
}
