/*
 * Opens the inventory view in trade mode when a trader is interacted with.
 */
using SimpleUI;
using SimpleUI.Inventory;
using UnityEngine;

namespace Core.Interactions.Concrete
{
    public class TraderInteraction : AbstractInteraction
    {
        public override void Run(GameObject interactor)
        {
            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<InventoryView>().ShowWithTrade();
        }
    }

}
