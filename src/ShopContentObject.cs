/*
 * Builds and refreshes one shop entry. Init reads a ShopResource, finds the matching store
 * product, fills the ribbon, texts and image, wires the buy and watch-ad buttons to the shared buy
 * window, and spawns an icon for each possible drop. InitAsSpecialOffer can then be called to add
 * a countdown and a purchase action for a special offer. Update polls about once per second: it
 * refreshes the offer countdown and switches ad entries between their cooldown timer and the
 * watch-ad button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.HintShower;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShopContentObject : MonoBehaviour
{
    public enum SpecialOffer
    {
        Profit,
        Limited,
        Hot,
        Sale,
        None,
        Special,
        SpecialBlack,
        BestOffer,
        MostPopular,
        Promotional,
        Discount,
        HalfPrice,
        FirstBuy
    }

    /// <summary>
    /// Every possible drop of the resource's first drop table, sorted by rarity. The icon loop and
    /// CantShowMoreSmallDropIcons both read it.
    /// </summary>
    private readonly List<DropModule.DropObject> _allDrop = new List<DropModule.DropObject>();
    private string _specialOfferId = string.Empty;
    /// <summary>
    /// Starts above the 1-second threshold so the first Update refreshes at once. Only the ad
    /// branch resets it to 0, which limits ad refreshes to about once per second.
    /// </summary>
    private float _adsTimer = 100;
    /// <summary>
    /// Index at which the icon loop stops and adds an "and more" element, so up to five drop icons
    /// are shown.
    /// </summary>
    private int _maximumIconsPerPack = 4;
    #region UI Elements

    [SerializeField] private TextMeshProUGUI _ribbonText;
    [SerializeField] private Text _ribbonText2;
    [SerializeField] private TextMeshProUGUI _contentObjName;
    [SerializeField] private Text _contentObjName2;
    [SerializeField] private TextMeshProUGUI _contentObjDescription;
    [SerializeField] private Text _contentObjDescription2;
    [SerializeField] private TextMeshProUGUI _adsTimerText;
    [SerializeField] private Text _adsTimerText2;
    [SerializeField] private TextMeshProUGUI _timesToBuyleft;
    [SerializeField] private Text _timesToBuyleft2;
    [SerializeField] private TextMeshProUGUI _timer;
    [SerializeField] private Text _timer2;
    [SerializeField] private Text _costText;
    [SerializeField] private Image _ribbon;
    [SerializeField] private Image _contentObjImage;
    [SerializeField] private Button _buyButton;
    [SerializeField] private Button _watchAdButton;
    [SerializeField] private Transform _contentTransform;
    [SerializeField] private GameObject _contentPrefab;
    [SerializeField] private GameObject _andMorePrefab;
    [SerializeField] private GameObject _adsTimerObject;
    [SerializeField] private GameObject _notifObject;
    [SerializeField] private GameObject AdIcon;
    [SerializeField] private Text watchTxt;
    #endregion

    private long _timeLeft;

    private SpecialOfferModule _specialOfferModule;
    private SharedLogic.ConcreteSharedLogic.src.Modules.ShopModule _shopModule;
    private ShopResource _currentResource;

    private BuyWindowUIBase _currentBuyWindowUI;

    public void Init(ShopResource resource, BuyWindowUIBase buyWindowUI, int timeToBuyLeft)
    {
        _shopModule = UnitySharedLogic.Instance.SharedLogic.Get<SharedLogic.ConcreteSharedLogic.src.Modules.ShopModule>();
        _currentResource = resource;

        _currentBuyWindowUI = buyWindowUI;

        // Enum.Parse throws if the resource's SpecialOffer string is not one of the member names.
        SpecialOffer specialOffer =
            (SpecialOffer) Enum.Parse(typeof(SpecialOffer), resource.SpecialOffer);

        // Matched against the lowercased InappID; a null InappID is compared as an empty string.
        // myProduct stays null if nothing matches.
        MyProduct myProduct = ShopManagerUI.Instance.allProduct.ToList().Find(x =>
            x.definition.id == (resource.InappID ?? "").ToLower());

        switch (specialOffer)
        {
            case SpecialOffer.Profit:
            case SpecialOffer.Limited:
            case SpecialOffer.Hot:
            case SpecialOffer.Sale:
                _ribbon.sprite = GameItem.LoadShopSprite(resource.SpecialOffer + "_ribbon");
                break;
            case SpecialOffer.None:
                _ribbon.sprite = null;
                _ribbon.gameObject.SetActive(false);
                break;
            // Special, SpecialBlack, BestOffer, MostPopular, Promotional, Discount, HalfPrice and
            // FirstBuy all land here and throw.
            default:
                throw new ArgumentOutOfRangeException();
        }

        string ribbonText = GameLocalization.Localize(specialOffer + "_key");
        
        _ribbonText2.text = ribbonText;

        _contentObjName2.text = GameLocalization.Localize(resource.id + "_nameKey");
        _contentObjDescription2.text = GameLocalization.Localize(resource.id + "_descriptionKey").Replace("\\n", "\n");
        _contentObjImage.sprite = GameItem.LoadShopSprite(resource.ImageName ?? "");
        
        // -1 means there is no purchase limit, so the counter is hidden; its text is still set on
        // the next line.
        _timesToBuyleft.gameObject.SetActive(timeToBuyLeft != -1);
        _timesToBuyleft2.text = string.Format("{0}: {1}", GameLocalization.Localize("Left_key"), timeToBuyLeft);

        _watchAdButton.gameObject.SetActive(resource.Ads);
        _buyButton.gameObject.SetActive(!resource.Ads);
        _adsTimerObject.SetActive(false);
        _notifObject.gameObject.SetActive(false);
        _timer.transform.parent.gameObject.SetActive(false);

        // Clears listeners from any earlier Init, so the same object can be reused without
        // stacking handlers. InitAsSpecialOffer adds its own listener afterwards, so it must be
        // called after Init.
        _buyButton.onClick.RemoveAllListeners();
        _buyButton.onClick.AddListener(() =>
        {
            UnityEngine.Debug.Log("点击购买按钮");
            _currentBuyWindowUI.Reset();
            // Passes the ribbon sprite chosen above, which is null for SpecialOffer.None.
            _currentBuyWindowUI.Show(resource, _ribbon.sprite, ribbonText);
            PlayGUISound();
            
        });
        // The price comes from store metadata only for paid entries with a known product.
        // Otherwise _costText keeps its existing text, and the check below reads that text.
        if (!resource.Ads && myProduct != null)
        {
            _costText.text = myProduct.metadata.localizedPriceString;
        }

        // The ad icon depends on what the price label currently contains, not on resource.Ads.
        if (_costText.text.Contains("视频"))
        {
            AdIcon.SetActive(true);   
        }
        else
        {
            AdIcon.SetActive(false);
        }


        // Only these two resource ids get a fixed label here; any other entry keeps the existing
        // watchTxt text.
        if (resource.id == "ShopAppChest")
        {
            watchTxt.text = "1 金币";
        }
        else if (resource.id == "ShopAppChestFood")
        {
            watchTxt.text = "10 金币";
        }
        _watchAdButton.onClick.RemoveAllListeners();
        _watchAdButton.onClick.AddListener(() =>
        {
            UnityEngine.Debug.Log("点击免费购买按钮");
            _currentBuyWindowUI.Reset();
            _currentBuyWindowUI.Show(resource, _ribbon.sprite, ribbonText);
            PlayGUISound();


        });

        // Only DropId[0] is read, so the resource needs at least one drop id.
        List<DropModule.DropObject> temp = UnitySharedLogic.Instance.SharedLogic.Get<DropModule>().GetAllPossibleDrop(resource.DropId[0]);
        _allDrop.Clear();
        _allDrop.AddRange(temp);
        // Each item definition comes from Definitions.TryGet and may be missing; the ordering then
        // depends on how RarityComparer handles that.
        _allDrop.Sort((x, y) => GameItem.RarityComparer(Definitions.TryGet<GameItem>(x.Id), Definitions.TryGet<GameItem>(y.Id)));
        for (int i = 0; i < _allDrop.Count; ++i)
        {
            var t = Instantiate(_contentPrefab, _contentTransform, false);
            var item = Definitions.TryGet<GameItem>(_allDrop[i].Id);
            t.GetComponent<ResourceUIElement>()
                .Init(GameItem.LoadIcon(_allDrop[i].Id + "_icon"), _allDrop[i].Count.ToString(), item?.LoadRarityIcon());

            // Example with 7 drops: icons are made for indices 0 to 4, then at index 4 a "+2"
            // element (7 - 1 - 4) is added and the loop ends. With exactly 5 drops, index 4 is the
            // last one, so no "+" element is added.
            if (CantShowMoreSmallDropIcons(i))
            {
                Instantiate(_andMorePrefab, _contentTransform, false)
                    .GetComponent<ResourceUIElement>()
                    .Init($"+{_allDrop.Count - 1 - i}", null);
                break;
            }
        }
    }

    /// <summary>
    /// True only when the loop has reached _maximumIconsPerPack and more drops remain after the
    /// current one.
    /// </summary>
    bool CantShowMoreSmallDropIcons(int currentCount)
    {
        return currentCount == _maximumIconsPerPack && currentCount != _allDrop.Count - 1;
    }

    public void InitAsSpecialOffer(string offerId)
    {
        // Shows the countdown panel that Init hid. Update fills it once _specialOfferId is set
        // below.
        _timer.transform.parent.gameObject.SetActive(true);

        _specialOfferModule =
            UnitySharedLogic.Instance.SharedLogic.Get<ConcreteSharedLogic.Modules.SpecialOfferModule>();

        // This listener is added after the one from Init, so on a click the buy window is shown
        // first and then given an end action that buys the offer.
        _buyButton.onClick.AddListener(delegate
        {
            _currentBuyWindowUI.SetEndAction(() => _specialOfferModule.BuyOffer(offerId));
        });

        _specialOfferId = offerId;
    }

    private void Update()
    {
        _adsTimer += Time.deltaTime;
        // Skips until about a second has passed. It also skips if Init has not run yet.
        if (_adsTimer < 1 || _currentResource == null)
        {
            return;
        }


        if (!string.IsNullOrEmpty(_specialOfferId))
        {
            // _specialOfferModule is set only by InitAsSpecialOffer, which is also the only code
            // that sets _specialOfferId.
            _timeLeft = _specialOfferModule.GetShowTimeLeft(_specialOfferId);
            // Example: 3725 seconds gives 3725/3600 = 1, 3725/60 = 62 % 60 = 2, and 3725 % 60 = 5,
            // shown as "01:02:05".
            _timer2.text = string.Format("{0:00}:{1:00}:{2:00}", (int) (_timeLeft / 60 / 60), (int) (_timeLeft / 60) % 60, _timeLeft % 60 % 60);
            if(_timeLeft <= 0)
            {
                // Once the offer runs out, the whole shop is asked to rebuild.
                ShopManagerUI.Instance.UpdateShop();
                _timer2.text = "00:00:00";
            }
        }

        if (_currentResource.Ads)
        {
            // Cooldown is over: hide the timer, show the watch-ad button and the notification
            // badge.
            if (_shopModule.GetTimeLeft(_currentResource) <= 0)
            {
                _adsTimerObject.SetActive(false);
                _watchAdButton.gameObject.SetActive(true);
                _notifObject.gameObject.SetActive(true);
                _adsTimer = 0;
                return;
            }
            
            _adsTimerObject.SetActive(true);
            _notifObject.gameObject.SetActive(false);

            // Example: 90061 becomes 1501 after dividing by 60; 1501 % 1440 = 61, so hours = 1 and
            // minutes = 61 % 60 = 1. Whole multiples of 1440 are dropped from the display.
            long timeLeftInMinutes = _shopModule.GetTimeLeft(_currentResource) / 60;
            long hours = timeLeftInMinutes % 1440 / 60;
            long minutes = timeLeftInMinutes % 60;
            

            _adsTimerText2.text = String.Format("{0}{1} {2}{3}",hours,GameLocalization.Localize("hour"), minutes,GameLocalization.Localize("minute"));
            _watchAdButton.gameObject.SetActive(false);
            _adsTimer = 0;
        }
        
    }

    /// <summary>
    /// Used by both button handlers to play the shared interface click sound through MasterAudio.
    /// </summary>
    private void PlayGUISound()
    {
        MasterAudio.PlaySound("GUI (1)");
    }
}
