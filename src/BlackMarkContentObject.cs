/*
 * Fills one black mark shop entry with its name, description, counter, image, ribbon and localized
 * price, and wires its button. InitGoldResource must run before any click, since it caches the
 * BlackMarkModule that BuyItem later uses and rebuilds the button listeners each time. The mark
 * total a purchase would reach is checked once, at init. Past 99 the button only shows a warning
 * dialog. Otherwise a click spends in-game money chosen by resource id and then calls BuyItem,
 * which adds the summed drop count as marks and reports it through AnalManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Anal;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.Modules;
using DarkTonic.MasterAudio;
using DG.Tweening;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.YesNoDialog;
using UnityEngine;
using UnityEngine.UI;

public class BlackMarkContentObject : MonoBehaviour
{
        [SerializeField] private Text             _name;
        [SerializeField] private Text             _description;
        [SerializeField] private Text             _counter;
        [SerializeField] private GameObject       _ribbonObject;
        [SerializeField] private Text             _ribbonText;
        [SerializeField] private Image            _ribbonImage;
        [SerializeField] private Image            _itemImage;
        [SerializeField] private Text             _buttonTitle;
        [SerializeField] private Button           _button;
        /// <summary>
        /// Set by InitGoldResource and read by BuyItem, so BuyItem works only after init has run.
        /// </summary>
        private                  BlackMarkModule _markModule;

        /// <summary>
        /// The resource needs an id, a SpecialOffer string that parses to
        /// ShopContentObject.SpecialOffer, at least one DropId, a non-null InappID and a matching
        /// product in allProduct.
        /// </summary>
        public void InitGoldResource(ShopResource resource)
        {
                _markModule = UnitySharedLogic.Instance.SharedLogic.Get<BlackMarkModule>();
                // Keys are built by suffixing the id, so id "ShopBlackMark3" looks up
                // "ShopBlackMark3_nameKey".
                _name.text = GameLocalization.Localize(resource.id + "_nameKey");
                _description.text = GameLocalization.Localize(resource.id + "_descriptionKey");
                // A null ImageName is passed to LoadShopSprite as an empty string.
                _itemImage.sprite = GameItem.LoadShopSprite(resource.ImageName ?? "");
                // The counter text comes from localization here, not from the summed drop count
                // that BlackMarkObject shows.
                string text = GameLocalization.Localize(resource.id + "_counterKey");
                _counter.text = text;
                        
                        // InappID is lowercased and compared exactly with definition.id, so only
                        // the resource side is case-folded. ToLower runs on InappID directly, so
                        // it must not be null. Find returns the first match, or null when none
                        // matches, and the price below reads this product.
                        var product = ShopManagerUI.Instance.allProduct.ToList()
                                                                .Find(x
                                                                              => x
                                                                                         .definition.id
                                                                                 == (resource.InappID.ToLower
                                                                                             () ?? ""));
                


                // Enum.Parse is case-sensitive, accepts names or numeric strings, and throws
                // ArgumentException on an unknown name.
                var offerType = (ShopContentObject.SpecialOffer)Enum.Parse(typeof(ShopContentObject.SpecialOffer), resource.SpecialOffer);
                switch (offerType)
                {
                        // For Special the sprite name is the offer string plus "_ribbon", so
                        // "Special" loads "Special_ribbon".
                        case ShopContentObject.SpecialOffer.Special:
                                _ribbonImage.sprite = GameItem.LoadShopSprite(resource.SpecialOffer + "_ribbon");
                                break;
                        case ShopContentObject.SpecialOffer.SpecialBlack:
                                _ribbonImage.sprite = GameItem.LoadShopSprite(resource.SpecialOffer + "_ribbon");
                                break;
                        // None hides the whole ribbon. The ribbon text below is still assigned.
                        case ShopContentObject.SpecialOffer.None:
                                _ribbonObject.gameObject.SetActive(false);
                                break;
                        default:
                                // Reached for any other parsed value. A numeric string such as "7"
                                // parses to a value outside 0 to 3 and throws. Any value inside
                                // that range loads a ribbon sprite as above.
                                if ((int)offerType < 0 || (int)offerType > 3)
                                        throw new ArgumentOutOfRangeException();
                                _ribbonImage.sprite = GameItem.LoadShopSprite(resource.SpecialOffer + "_ribbon");
                                break;
                }
                // The key is the parsed enum name plus "_key", e.g. Special gives "Special_key".
                _ribbonText.text = GameLocalization.Localize(offerType.ToString() + "_key");
                        _buttonTitle.text = product.metadata.localizedPriceString;
                        // This clears listeners added by earlier InitGoldResource calls so clicks
                        // don't stack. UnityEvent keeps listeners set in the inspector.
                        _button.onClick.RemoveAllListeners();

                        int count = 0;
                        // Only the first drop id is used. The count is the sum of Count over every
                        // possible drop, so drops of 3 and 2 give 5.
                        List<DropModule.DropObject> sharedDrop = UnitySharedLogic.Instance.SharedLogic.Get<DropModule>().GetAllPossibleDrop(resource.DropId[0]);

                        foreach (var drop in sharedDrop)
                        {
                                count += drop.Count;
                        }
                        
                        // With 96 marks held and count 5, 101 exceeds 99 and the button only
                        // warns. With 94 held, 99 passes. The choice is made here once, and the
                        // mark count is not checked again on click.
                        if (_markModule.GetMarksAmount() + count > 99)
                        {
                                _button.onClick.AddListener(delegate
                                                            {
                                                                    YesNoDialog.Show(GameLocalization.Localize("Too_Many_Black_Marks_Title_Key"), 
                                                                                     GameLocalization.Localize("Too_Many_Black_Marks_Descr_Key"),
                                                                                     GameLocalization.Localize("Too_Many_BlackMarks_Ok_Key"));
                                                            });
                                // Returning here skips the sound listener at the end, so the
                                // over-limit button shows only the dialog.
                                return;
                        }
                        else
                        {
                                _button.onClick.AddListener(delegate
                                                            {
                                                                    // MoneyModule is fetched when the click happens, so
                                                                    // the current balance is used.
                                                                    MoneyModule money = UnitySharedLogic.Instance.SharedLogic.Get<MoneyModule>();
                                                                    
                                                                    Debug.LogError("shopResource.id :<color = red> " + resource.id + "</color>");
                                                                    Debug.Log("GetMoneyAmount = " + money.GetMoneyAmount());
                                                                    // The id picks the money cost. If SpendMoney returns
                                                                    // false, the handler shows a dialog and returns with
                                                                    // no marks added and no statistic stored.
                                                                    switch (resource.id)
                                                                    {
                                                                            case "ShopBlackMark1":
                                                                                    // ShopBlackMark1 costs 10. On success BuyItem adds
                                                                                    // the marks first, and then the purchase is recorded
                                                                                    // in StatisticModule.
                                                                                    if(money.SpendMoney(10))
                                                                                    {
                                                                                            Debug.Log("GetMoneyAmount = " + money.GetMoneyAmount());
                                                                                            BuyItem(resource);
                                                                                            UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.ItemBought, resource.id, 1);
                                                                                            return;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                            DialogMgr._Instance.ShowDialog("金币不足！");
                                                                                            return;
                                                                                    }
                                                                            // Same flow as above with a cost of 25.
                                                                            // ShopBlackMark5 and ShopBlackMark10 use 30 and 59.
                                                                            case "ShopBlackMark3":
                                                                                    if(money.SpendMoney(25))
                                                                                    {
                                                                                            Debug.Log("GetMoneyAmount = " + money.GetMoneyAmount());
                                                                                            BuyItem(resource);
                                                                                            UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.ItemBought, resource.id, 1);
                                                                                            return;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                            DialogMgr._Instance.ShowDialog("金币不足！");
                                                                                            return;
                                                                                    }
                                                                            case "ShopBlackMark5":
                                                                                    if(money.SpendMoney(30))
                                                                                    {
                                                                                            Debug.Log("GetMoneyAmount = " + money.GetMoneyAmount());
                                                                                            BuyItem(resource);
                                                                                            UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.ItemBought, resource.id, 1);
                                                                                            return;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                            DialogMgr._Instance.ShowDialog("金币不足！");

                                                                                            return;
                                                                                    }
                                                                            case "ShopBlackMark10":
                                                                                    if(money.SpendMoney(59))
                                                                                    {
                                                                                            Debug.Log("GetMoneyAmount = " + money.GetMoneyAmount());
                                                                                            BuyItem(resource);
                                                                                            UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.ItemBought, resource.id, 1);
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
                                                                                            BuyItem(resource);
                                                                                            UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.ItemBought, resource.id, 1);
                                                                                    break;
                                                                    }
                                                            });
                        }

                        // Added after the purchase listener, so a click runs the purchase first
                        // and then the sound.
                        _button.onClick.AddListener(PlayGUISound);
        }

        /// <summary>
        /// Recomputes the same count as init from DropId[0] and adds it to the cached module.
        /// </summary>
        private void BuyItem(ShopResource shopResource)
        {
                int count = 0;
                List<DropModule.DropObject> sharedDrop = UnitySharedLogic.Instance.SharedLogic.Get<DropModule>().GetAllPossibleDrop(shopResource.DropId[0]);

                foreach (var drop in sharedDrop)
                {
                        count += drop.Count;
                }
                        
                // The byte cast keeps the low 8 bits, so 300 would become 44. Counts that reach
                // this path passed the 99 total check at init.
                _markModule.AddMark((byte)count);
                // Reports source "Shop", the InappID, the added count, the new total read after
                // AddMark, the player level and the current scene.
                AnalManager.BlackMarkGet("Shop", shopResource.InappID, count, _markModule.GetMarksAmount(), UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>().GetLvl(), SceneNames.CurrentScene);
        }

        /// <summary>
        /// Plays the MasterAudio sound "GUI (1)". It is attached to the button in every branch
        /// except the over-limit one.
        /// </summary>
        private void PlayGUISound()
        {
                MasterAudio.PlaySound("GUI (1)");
        }
}
