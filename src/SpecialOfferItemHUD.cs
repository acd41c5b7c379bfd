/*
 * Shows a countdown badge for one running special offer and removes itself when that offer ends.
 * StartOnHUDOffer must be called first: it looks up the offer config, sets the icon, discount and
 * timer text, and wires the button to open SpecialOfferUI for the same id. Only after it sets the
 * init flag does Update poll the module each frame. On expiry, or when the module reports the
 * offer inactive, the caller's end action runs and the badge destroys its own GameObject.
 */
using System;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using TMPro;
using SharedLogic.ConcreteSharedLogic.src.Items;
using UnityEngine;
using UnityEngine.UI;

public class SpecialOfferItemHUD : MonoBehaviour
{
    [SerializeField] private Image _specialOfferImage;
    [SerializeField] private TextMeshProUGUI _specialOfferTimerText;
    [SerializeField] private Button _specialOfferButton;
    [SerializeField] private TextMeshProUGUI _discountAmount;
    
    private SpecialOfferModule _specialOfferModule;
    private long _timeLeft;
    private string _offerId;
    private bool _hudOfferInitied;
    private Action _endAction;


    private SharedLogic.ConcreteSharedLogic.src.Modules.ShopModule _shopModule;
    private ShopResource _currentShopPack;
    public void StartOnHUDOffer(string offerId, Action endAction)
    {
        _offerId = offerId;
        _endAction = endAction;
        
        // Throws if no config has this id, before the init flag is set, so Update stays idle for a
        // badge that failed to start.
        var specialOffer = Definitions.GetAll<SpecialOfferConfig>().FirstOrDefault(x => x.Id == offerId);
        if (specialOffer == null)
        {
            throw new Exception("Special offer from config is null ! BAD CONFIG !");
        }

        _specialOfferModule = UnitySharedLogic.Instance.SharedLogic.Get<SpecialOfferModule>();
        
        _specialOfferImage.sprite = GameItem.LoadShopSprite(specialOffer.IconName);
        
        _timeLeft = _specialOfferModule.GetShowTimeLeft(offerId);
        // For 3725 seconds left the text reads 01:02:05; the hours field here is taken modulo 60.
        _specialOfferTimerText.text = string.Format("{0:00}:{1:00}:{2:00}",
            ((int)(_timeLeft / 60 / 60)%60), 
            ((int)(_timeLeft / 60)%60),
            _timeLeft%60);
        
        _discountAmount.text = $"-{specialOffer.Discount}%";
        
        // Clearing first keeps a reused badge from opening the popup more than once per tap.
        _specialOfferButton.onClick.RemoveAllListeners();
        _specialOfferButton.onClick.AddListener(() =>
        {
            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<SpecialOfferUI>().Show(offerId);
        });
        
        _hudOfferInitied = true;
    }

    private void Update()
    {
        if (_hudOfferInitied)
        {
            _timeLeft = _specialOfferModule.GetShowTimeLeft(_offerId);
            _specialOfferTimerText.text = string.Format("{0:00}:{1:00}:{2:00}",
                (int) (_timeLeft / 60 / 60), // hours
                ((int) (_timeLeft / 60)%(60)),
                _timeLeft%60);

            // Expiry stops the offer in the module and returns, so the active check below does
            // not end it a second time.
            if (_timeLeft <= 0)
            {
                _endAction();
                _specialOfferModule.StopOffer(_offerId);
                Destroy(gameObject);
                return;
            }

            // Catches an offer that ended outside this badge while time still remains.
            if (!_specialOfferModule.IsOfferActive(_offerId))
            {
                _endAction();
                Destroy(gameObject);
            }
        }
    }
}
