/*
 * Grants rewards for rewarded-video requests and reports them to analytics, with no ad playback in
 * this code: each call to ShowRewardedAd or ShowAdForRespawn applies its effect right away inside
 * the call. The reward kind picks a handler that adds money or energy through the shared logic
 * modules, or runs a caller-supplied callback for shop rewards.
 */
using System;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using Core.GlobalMap;
using DarkTonic.MasterAudio;
using DG.Tweening;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;

public class AdsManager : SingletonMonoBehaviour<AdsManager>
{
    private const string GameId = "YOUR_ADS_GAME_ID";

    [SerializeField] private int _energyRewardCount = 50;
    [SerializeField] private int _coinRewardCount = 5;

    private System.Action _actionAfterAd;

    protected override void OnAwake()
    {
    }

    /// <summary>
    /// Reports the ad-death analytics event with the player's level and the current scene, then
    /// invokes afterAction if one is given.
    /// </summary>
    public void ShowAdForRespawn(Action afterAction = null)
    {
        Anal.AnalManager.AdDeathFinished(
            UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>().GetLvl(),
            SceneNames.CurrentScene);

        afterAction?.Invoke();
    }

    /// <summary>
    /// adType and shopId are not read, and afterAction is used only for Shop rewards. Resurect does
    /// nothing, and values outside the enum throw.
    /// </summary>
    public void ShowRewardedAd(
        VideoReward rewardType,
        string adType,
        Action afterAction = null,
        string shopId = null)
    {
        switch (rewardType)
        {
            case VideoReward.Coin:
                HandleShowResultCoin();
                break;

            case VideoReward.Energy:
                HandleShowResultEnergy();

                Anal.AnalManager.AdShowForEnergy(UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>().GetLvl());
                // Reports the literal 50, not _energyRewardCount, together with the energy level
                // read after the reward was added above.
                Anal.AnalManager.OnFastTravelForAds(50, UnitySharedLogic.Instance.SharedLogic.Get<EnergyModule>().GetCurrentEnergy());
                break;

            case VideoReward.Shop:
                // Stored so HandleShowResultShop can invoke it; a null afterAction is skipped.
                _actionAfterAd = afterAction;
                HandleShowResultShop();
                break;

            case VideoReward.Resurect:
                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(rewardType), rewardType, null);
        }
    }

    /// <summary>
    /// Returns true in every case, so callers never see a not-ready state.
    /// </summary>
    public bool RewardedVideoReady()
    {
        return true;
    }

    private void HandleShowResultCoin()
    {
        // The serialized int is cast to uint; with the default of 5 this adds 5 money.
        UnitySharedLogic.Instance.SharedLogic.Get<MoneyModule>().AddMoney((uint) _coinRewardCount);
    }

    private void HandleShowResultEnergy()
    {
        UnitySharedLogic.Instance.SharedLogic.Get<EnergyModule>().AddEnergyReward(_energyRewardCount);
    }

    private void HandleShowResultShop()
    {
        _actionAfterAd?.Invoke();
    }

    public enum VideoReward
    {
        Coin,
        Energy,
        Shop,
        Resurect
    }
}
