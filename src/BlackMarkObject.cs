/*
 * Shows one black mark offer inside a popup: the summed drop count, the localized price and the
 * icon, and wires the buy button. The limit of 99 marks is checked once, when InitMarkObject runs.
 * Past it the button shows a warning dialog. Otherwise a click spends in-game money chosen by
 * resource id, then calls BuyItem, and records the purchase with ShopModule and StatisticModule.
 * BuyItem invokes the stored end action right after adding marks, before the analytics report and
 * those records; BlackMarkPanel passes its DisableWindow there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Anal;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.Modules;
using DG.Tweening;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.YesNoDialog;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BlackMarkObject : MonoBehaviour
{
        [SerializeField] private TextMeshProUGUI   _counter;
        [SerializeField] private Text              _cost;
        [SerializeField] private Image             _itemIcon;
        [SerializeField] private Button            _buyButton;
        /// <summary>
        /// Stored by InitMarkObject and invoked by BuyItem. It may be null, which the
        /// null-conditional call allows.
        /// </summary>
        private                  Action _endAction;

        public void InitMarkObject(ShopResource markResource, Action endAction)
        {
                _endAction = endAction;

                // The counter shows the sum of Count over all possible drops of the first drop id,
                // e.g. 3 and 2 show "5".
                int count = 0;
                List<DropModule.DropObject> sharedDrop = UnitySharedLogic.Instance.SharedLogic.Get<DropModule>().GetAllPossibleDrop(markResource.DropId[0]);
                
                foreach(var drop in sharedDrop)
                {
                        count += drop.Count;
                }
                
                _counter.text = count.ToString();
                
                // Here the ?? applies before ToLower, so a null InappID becomes an empty string.
                // Find returns null when no definition.id matches, and the price line needs a
                // match.
                var product = ShopManagerUI.Instance.allProduct.ToList().Find(x => x.definition.id == (markResource.InappID ?? "").ToLower());
                _cost.text = product.metadata.localizedPriceString;
                // A null ImageName is passed to LoadShopSprite as an empty string.
                _itemIcon.sprite = GameItem.LoadShopSprite(markResource.ImageName ?? "");

                // The returned ShopManagerUI is not kept.
                SimpleUI.SimpleUI.Instance.GetOrCreate<ShopManagerUI>();

                

                // This clears listeners added by earlier InitMarkObject calls, so a reused object
                // fires one purchase per click.
                _buyButton.onClick.RemoveAllListeners();

                // With 97 marks held and count 3, 100 exceeds 99 and the button only warns. With
                // 96 held, 99 passes. The mark count is not checked again on click.
                if (UnitySharedLogic.Instance.SharedLogic.Get<BlackMarkModule>().GetMarksAmount() + count > 99)
                {
                        _buyButton.onClick.AddListener(delegate
                                                       {
                                                               YesNoDialog.Show(GameLocalization.Localize("To_Many_Coins_Title_Key"), 
                                                                                GameLocalization.Localize("To_Many_Coins_Descr_Key"),
                                                                                GameLocalization.Localize("To_Many_Coins_Ok_Key"));
                                                       });
                }
                else
                {
                        
                        // MoneyModule is fetched when the click happens, so the current balance is
                        // used.
                        _buyButton.onClick.AddListener(delegate
                                                       {
                                                               MoneyModule money = UnitySharedLogic.Instance.SharedLogic.Get<MoneyModule>();
                                                               Debug.LogError("shopResource.id :<color = red> " + markResource.id + "</color>");
                                                               Debug.Log("GetMoneyAmount = " + money.GetMoneyAmount());
                                                               // The costs are the same as in
                                                               // BlackMarkContentObject: 10, 25, 30 and 59 for the
                                                               // 1, 3, 5 and 10 ids. If SpendMoney returns false,
                                                               // the handler shows a dialog and returns, with no
                                                               // marks, end action or records.
                                                               switch (markResource.id)
                                                               {
                                                                       case "ShopBlackMark1":
                                                                               // The order on success is BuyItem (marks, end
                                                                               // action, analytics), then
                                                                               // ShopModule.PurchaseElement, then the statistic.
                                                                               if(money.SpendMoney(10))
                                                                               {
                                                                                       BuyItem(markResource);
                                                                                       UnitySharedLogic.Instance.SharedLogic.Get<ShopModule>().PurchaseElement(markResource);
                                                                                       UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.ItemBought, markResource.id, 1);
                                                                                       return;
                                                                               }
                                                                               else
                                                                               {
                                                                                       DialogMgr._Instance.ShowDialog("金币不足！");
                                                                                       return;

                                                                               }
                                                                       // Same flow as above with a cost of 25.
                                                                       case "ShopBlackMark3":
                                                                               if(money.SpendMoney(25))
                                                                               {
                                                                                       BuyItem(markResource);
                                                                                       UnitySharedLogic.Instance.SharedLogic.Get<ShopModule>().PurchaseElement(markResource);
                                                                                       UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.ItemBought, markResource.id, 1);
                                                                                       return;

                                                                               }
                                                                               else
                                                                               {
                                                                                       DialogMgr._Instance.ShowDialog("金币不足！");

                                                                                       return;
                                                                               }
                                                                       // Same flow as above with a cost of 30.
                                                                       case "ShopBlackMark5":
                                                                               if(money.SpendMoney(30))
                                                                               {
                                                                                       BuyItem(markResource);
                                                                                       UnitySharedLogic.Instance.SharedLogic.Get<ShopModule>().PurchaseElement(markResource);
                                                                                       UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.ItemBought, markResource.id, 1);
                                                                                       return;
                                                                               }
                                                                               else
                                                                               {
                                                                                       DialogMgr._Instance.ShowDialog("金币不足！");
                                                                                       return;

                                                                               }
                                                                       // Same flow as above with a cost of 59.
                                                                       case "ShopBlackMark10":
                                                                               if(money.SpendMoney(59))
                                                                               {
                                                                                       BuyItem(markResource);
                                                                                       UnitySharedLogic.Instance.SharedLogic.Get<ShopModule>().PurchaseElement(markResource);
                                                                                       UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.ItemBought, markResource.id, 1);
                                                                                       return;
                                                                               }
                                                                               else
                                                                               {
                                                                                       DialogMgr._Instance.ShowDialog("金币不足！");
                                                                                       return;

                                                                               }
                                                                       // Any other id adds marks and records the purchase
                                                                       // without calling SpendMoney.
                                                                       default:
                                                                               BuyItem(markResource);
                                                                               UnitySharedLogic.Instance.SharedLogic.Get<ShopModule>().PurchaseElement(markResource);
                                                                               UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.ItemBought, markResource.id, 1);
                                                                               break;
                                                               }
                                                       });
                }
        }

        /// <summary>
        /// Recomputes the count from DropId[0] in the same way as InitMarkObject.
        /// </summary>
        private void BuyItem(ShopResource shopResource)
        {
                int count = 0;
                List<DropModule.DropObject> sharedDrop = UnitySharedLogic.Instance.SharedLogic.Get<DropModule>().GetAllPossibleDrop(shopResource.DropId[0]);

                foreach (var drop in sharedDrop)
                {
                        count += drop.Count;
                }
                        
                // The byte cast keeps the low 8 bits, so 300 would become 44. Counts reaching this
                // path passed the 99 total check.
                UnitySharedLogic.Instance.SharedLogic.Get<BlackMarkModule>().AddMark((byte)count);
                // The end action runs before the analytics call and before the caller's
                // PurchaseElement and statistic calls.
                _endAction?.Invoke();
              
                // Reports source "DeadPopUp" with the InappID, the added count, the total after
                // AddMark, the player level and the current scene.
                AnalManager.BlackMarkGet("DeadPopUp", shopResource.InappID, count, UnitySharedLogic.Instance.SharedLogic.Get<BlackMarkModule>().GetMarksAmount(), UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>().GetLvl(), SceneNames.CurrentScene);
        }
}
