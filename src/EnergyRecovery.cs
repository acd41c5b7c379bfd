/*
 * Popup offering two ways to refill energy: pay 25 coins for a refill or watch a rewarded ad. Show
 * clears and rebinds every button's listeners, so repeated opens do not stack handlers. It hides
 * the ad option when no rewarded video is ready and sets the ad button's indicator from the energy
 * module. The blocker and close buttons only dismiss the window.
 */
using Anal;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using UnityEngine.UI;

public class EnergyRecovery : PopUp
{
    [SerializeField] private GameObject _watchAdObject;
    [SerializeField] private Button _buyButton;
    [SerializeField] private Button _watchAdButton;
    [SerializeField] private Button _modalBlockerButton;
    [SerializeField] private Button _closeButton;
    [SerializeField] private StartTripButtonUI _watchAdButtonActiveIndicator;
    public void Show()
    {
        gameObject.SetActive(true);

        _watchAdObject.SetActive(AdsManager.Instance.RewardedVideoReady());

        _buyButton.onClick.RemoveAllListeners();
        _buyButton.onClick.AddListener(ButtonBuyClick);
        
        _watchAdButton.onClick.RemoveAllListeners();
        _watchAdButton.onClick.AddListener(ButtonEnergyClick);
        
        _watchAdButtonActiveIndicator.State(UnitySharedLogic.Instance.SharedLogic.Get<EnergyModule>().CanGetBuyEnergyReward());

        _modalBlockerButton.onClick.RemoveAllListeners();
        _modalBlockerButton.onClick.AddListener(DisableWindow);

        _closeButton.onClick.RemoveAllListeners();
        _closeButton.onClick.AddListener(DisableWindow);
        
        ShowWindow();
    }

    /// <summary>
    /// The rewarded ad is requested only inside the callback passed to ReciveEnergyFunc, and the
    /// window closes right after the request.
    /// </summary>
    private void ButtonEnergyClick()
    {
        Singleton<UnityCallSDK>.Instance.ReciveEnergyFunc(() =>
        {
            AdsManager.Instance.ShowRewardedAd(AdsManager.VideoReward.Energy, "energy", null, null);
            DisableWindow();
        });
    }

    /// <summary>
    /// If SpendMoney returns false, energy and the window stay as they are. On success, BuyEnergy
    /// receives the maximum energy as its amount and the purchase is reported to analytics.
    /// </summary>
    private void ButtonBuyClick()
    {
        if (UnitySharedLogic.Instance.SharedLogic.Get<MoneyModule>().SpendMoney(25))
        {
            UnitySharedLogic.Instance.SharedLogic.Get<EnergyModule>().BuyEnergy(UnitySharedLogic.Instance.SharedLogic.Get<EnergyModule>().GetMaxEnergy());
            AnalManager.InAppPurchase("EnergyReplenish", "energy", 1, 25, "Coin");
            // Both values are read after BuyEnergy has run, so they describe energy after the
            // purchase.
            AnalManager.OnFastTravelForMoney(UnitySharedLogic.Instance.SharedLogic.Get<EnergyModule>().GetMaxEnergy() - UnitySharedLogic.Instance.SharedLogic.Get<EnergyModule>().GetCurrentEnergy(), UnitySharedLogic.Instance.SharedLogic.Get<EnergyModule>().GetCurrentEnergy());
            DisableWindow();
        }
    }
}
