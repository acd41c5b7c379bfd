using System;
using ConcreteSharedLogic.src.Items;
using UnityEngine;

public class BuyWindowUIBase : MonoBehaviour
{
    public void Reset() { throw new System.NotImplementedException(); }
    public void Show(ShopResource resource, Sprite ribbon, string ribbonText) { throw new System.NotImplementedException(); }
    public void SetEndAction(Action action) { throw new System.NotImplementedException(); }
    public void OpenFromMail(ShopResource resource) { throw new System.NotImplementedException(); }
}
