/*
 * Runs the special offer popup. Show fills the name, description, prices, art and an optional list
 * of contained items from the offer config and the store product, records the show, and wires the
 * buttons. A buy goes through ShopManagerUI.Purchase; its callback grants the contents by mail,
 * marks the offer bought and stopped, records the purchase statistic and opens a reward window.
 * Update keeps the timer text in step with the module's show time. _gameItems holds the item cells
 * of the last Show, so each new Show can destroy them first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.HintShower;
using SimpleUI.Reward;
using SharedLogic.ConcreteSharedLogic.src.Items;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Anal;

public class SpecialOfferUI : PopUp
{
    [SerializeField] private TextMeshProUGUI _offerName;
    [SerializeField] private TextMeshProUGUI _offerDescription;
    [SerializeField] private TextMeshProUGUI _offerNewCost;
    [SerializeField] private TextMeshProUGUI _offerOldCost;
    [SerializeField] private TextMeshProUGUI _discountAmount;
    [SerializeField] private Image _offerImage;
    [SerializeField] private Image _backgroundImage;
    [SerializeField] private Button _buyButton;
    [SerializeField] private Button _okButton;
    [SerializeField] private Button _closeButton;
    [SerializeField] private TextMeshProUGUI _timer;
    [SerializeField] GameObject _scrollView;
    [SerializeField] GameObject _gameItemGO;

    private string _specialOfferId;
    private float _timeLeft;

    private SpecialOfferModule _specialOfferModule;
    public void Show(string offerId)
    {
        // ShowWindow runs before any field is set; First throws for an unknown offer id.
        ShowWindow();
        _specialOfferId = offerId;
        _specialOfferModule = UnitySharedLogic.Instance.SharedLogic.Get<SpecialOfferModule>();
        var specialOffer =  Definitions.GetAll<SpecialOfferConfig>().First(x => x.Id == offerId);
			
        _offerName.text = GameLocalization.Localize(specialOffer.Id+"_nameKey");
        _offerDescription.text = GameLocalization.Localize(specialOffer.Id+"_masterpackDescriptionKey");
        _discountAmount.text = $"-{specialOffer.Discount}%";

        var _shopManager = SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<ShopManagerUI>();
			
        _buyButton.onClick.RemoveAllListeners();
        _buyButton.onClick.AddListener(delegate()
        {
            // The in-app id is the only field set on the request; granting happens in the callback
            // handed to Purchase.
            _shopManager.Purchase(new ShopResource()
            {
                InappID = specialOffer.InappID,
            }, 
                () =>
                {
                    // Loot is granted before the module marks the offer bought and stopped.
                    var propList = BuyProcess(specialOffer.Id, specialOffer.DropId);
                    UnitySharedLogic.Instance.SharedLogic.Get<SpecialOfferModule>().BuyOffer(offerId);
                    UnitySharedLogic.Instance.SharedLogic.Get<SpecialOfferModule>().StopOffer(offerId);
                    UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.ItemBought, specialOffer.Id, 1);
                    _shopManager.UpdateShop();
							
                    // The buttons are swapped and the window is closed before the reward window
                    // opens with the granted list.
                    _buyButton.gameObject.SetActive(false);
                    _okButton.gameObject.SetActive(true);
                    PlayGUISound();
                    DisableWindow();
                    SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<RewardWindow>().ShowReward(
                        GameLocalization.Localize("reward_specialoffer_title"),
                        GameLocalization.Localize("reward_specialoffer_description"),
                        GameItem.LoadShopSprite(specialOffer.IconName),
                        propList, 
                        ()=>{});
                });
        });
			
        _closeButton.gameObject.SetActive(true);
        _closeButton.onClick.RemoveAllListeners();
        _closeButton.onClick.AddListener(DisableWindow);
        _closeButton.onClick.AddListener(PlayGUISound);
			
        _buyButton.gameObject.SetActive(true);
        _okButton.gameObject.SetActive(false);
			
        // Every opening counts, including automatic ones from SpecialOfferManager; the
        // SpecialOfferShowed condition reads this count.
        UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.OfferShow, offerId, 1);

        // Store ids are matched in lower case, and a null InappID becomes an empty string.
        var product = ShopManagerUI.Instance.allProduct.ToList().Find(x => x.definition.id == (specialOffer.InappID ?? "").ToLower());
			
        _offerNewCost.text = $"{product.metadata.localizedPrice} {product.metadata.isoCurrencyCode}";
        // The old price is derived from the sale price and the discount, not from a stored pre-discount price.
        // For a 9.99 price and Discount 50 it shows 19.98.
        _offerOldCost.text = $"<s>{(float)product.metadata.localizedPrice/((1f-specialOffer.Discount/100f))} {product.metadata.isoCurrencyCode} </s>";
        _offerImage.sprite = GameItem.LoadShopSprite(specialOffer.IconName);
        // Illustrations load from Resources by IllustrationName under the ILLUSTRATIONS folder.
        _backgroundImage.sprite = Resources.Load<Sprite>($"ILLUSTRATIONS/{specialOffer.IllustrationName}");
			
        AnalManager.OnOfferShow(offerId, 
            SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<ConcreteSharedLogic.Modules.ExperienceModule>().GetLvl());
			
        // Cells from the previous Show are destroyed before the list is rebuilt, so reopening does
        // not stack duplicates.
        for (var i = 0; i < _gameItems.Count; i++)
            Destroy(_gameItems[i]);
			
        _gameItems.Clear();
			
        // A ShowItems value of 1 lists the offer contents and moves the buy button down to make
        // room; any other value hides the list.
        if (specialOffer.ShowItems == 1)
        {
            _scrollView.SetActive(true);
            var rt = _buyButton.GetComponent<RectTransform>();
            var anchPos = rt.anchoredPosition;
            anchPos.y = -590f;
            rt.anchoredPosition = anchPos;
				
            List<DropModule.DropObject> drop = new List<DropModule.DropObject>();
            foreach (var b in specialOffer.DropId)
            {
                drop.AddRange(SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>
                    .Instance.SharedLogic.Get<SharedLogic.ConcreteSharedLogic.src.Modules.DropModule>().GetAllPossibleDrop(b));
            }

            
            foreach (var t in drop)
            {
                // The template stays inactive in the layout; it is switched on only so that the
                // clone is created active.
                _gameItemGO.SetActive(true);
                GameObject gItem = Instantiate(_gameItemGO, _gameItemGO.transform.parent);
                _gameItemGO.SetActive(false);

                var gameItem = Definitions.Get<GameItem>(t.Id);
                // Index 1 is the second Image in the cell's hierarchy, which takes the item icon.
                gItem.GetComponentsInChildren<Image>()[1].sprite = gameItem.LoadIcon();
                gItem.GetComponent<ImmediateHintTouch>().Setup(gameItem);
                gItem.GetComponentInChildren<TextMeshProUGUI>().text = t.Count.ToString();
                _gameItems.Add(gItem);
            }
				
        }
        else
        {   
            _scrollView.SetActive(false);
            var rt = _buyButton.GetComponent<RectTransform>();
            var anchPos = rt.anchoredPosition;
            anchPos.y = -446.95f;
            rt.anchoredPosition = anchPos;
        }
    }

    /// <summary>
    /// Switches the window to its post-purchase state, where only the OK button closes it, then
    /// grants the loot.
    /// </summary>
    private Dictionary<string, int> BuyProcess(string offerId, string[] dropId)
    {
        _closeButton.gameObject.SetActive(false);
        _okButton.gameObject.SetActive(true);

        _okButton.onClick.RemoveAllListeners();
        _okButton.onClick.AddListener(DisableWindow);

        return GetLoot(offerId, dropId);
    }

    /// <summary>
    /// Grants an offer's contents through the mail module and returns item id to count for the
    /// reward window. The offer id must also exist as a ShopResource id, or First throws; a lootbox
    /// pack also needs a LootboxConfig with that id.
    /// </summary>
    private Dictionary<string, int> GetLoot(string offerId, string[] dropId)
    {
        var mailStorageModule = UnitySharedLogic.Instance.SharedLogic.Get<MailStorageModule>();
        List<DropModule.DropObject> drop = new List<DropModule.DropObject>();
        ShopResource shopPack = Definitions.GetAll<ShopResource>().First(x=>x.id == offerId);
        Dictionary<string, int> propList = new Dictionary<string, int>();

        // A plain pack grants each entry GetAllPossibleDrop returns for each listed drop id.
        if(!shopPack.IsLootbox)
        {
            foreach (var t in dropId)
            {
                drop.AddRange(SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic
                    .Get<SharedLogic.ConcreteSharedLogic.src.Modules.DropModule>().GetAllPossibleDrop(t));
            }
            foreach (var t in drop)
            {
                // Counts of drops that share an item id are summed in the reward list.
                propList.TryGetValue(t.Id, out var prevCount);
                propList[t.Id] = prevCount + t.Count;
                mailStorageModule.AddItem(t.Id, t.Count, offerId, false);
            }
            return propList;
        }

        LootboxConfig lootboxConfig = Definitions.GetAll<LootboxConfig>().First(x => x.Id == offerId);

        // A lootbox pack grants the lootbox resource itself, counted once in the reward list.
        propList.Add(lootboxConfig.ResID, lootboxConfig.Counter);

        mailStorageModule.AddLootbox(lootboxConfig.ResID, lootboxConfig.Counter, "LootboxFromShop", isLootbox: true);


        AnalManager.LootboxGet("SpecialOffer", lootboxConfig.Id, lootboxConfig.Counter, mailStorageModule.GetItemCountByID(lootboxConfig.ResID));
        return propList;
    }

    private List<GameObject> _gameItems = new List<GameObject>();

    /// <summary>
    /// Hides the base Update and calls it first, then refreshes the countdown each frame once an
    /// offer has been shown.
    /// </summary>
    private new void Update()
    {
        base.Update();

        if (!string.IsNullOrEmpty(_specialOfferId))
        {
            _timeLeft = _specialOfferModule.GetShowTimeLeft(_specialOfferId);
            _timer.text = string.Format("{0:00}:{1:00}:{2:00}",
                (int) (_timeLeft / 60 / 60), // hours
                ((int) (_timeLeft / 60)%(60)),
                _timeLeft%60);

            // Shows zeros once time is up instead of negative fields.
            if (_timeLeft <= 0)
            {
                _timer.text = "00:00:00";
            }
        }
    }

    private void PlayGUISound()
    {
        MasterAudio.PlaySound("GUI (1)", 1f, null, 0f, null, null, false, false);
    }
}
