using System;
using ConcreteSharedLogic.src.Items;
using UnityEngine;

public class LootBoxObject : MonoBehaviour
{
    public void InitLootboxObject(LootboxConfig config, Action onBuy) { throw new System.NotImplementedException(); }
}
