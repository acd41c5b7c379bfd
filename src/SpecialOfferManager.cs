/*
 * Decides which special offers start by checking config-driven conditions against game modules,
 * and builds the HUD badges for running offers. SetSpecialOffers is the entry point.
 * CheckAllConditions fetches the modules, groups the condition rows per offer, stops offers whose
 * show time ran out, and starts at most one offer whose conditions all pass and whose cooldown is
 * over. CreateCorrectSpecialOffers then rebuilds the badge list from the module's active ids and
 * may open the popup for an offer. The module fields are filled only by GetAllModules, so the
 * condition check must run before the badge rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class SpecialOfferManager : MonoBehaviour
{
    [SerializeField] private Transform _specialOfferContent;
    [SerializeField] private GameObject _specialOfferObject;

    private EnergyModule _energyModul;
    private BuildModule _buildModul;
    private ExperienceModule _expModul;
    private RaftTravelModule _travelModule;
    private PlayerInventoryModule _inventoryModule;
    private EquipmentModule _equipmentModule;
    private StatisticModule _statisticModule;
    private CraftModule _craftModule;
    private SpecialOfferModule _specialOfferModule;
    /// <summary>
    /// Scratch reference used only while LoadAllConditions groups rows; afterwards it still points
    /// at the last group handled.
    /// </summary>
    private SpecialOfferCondition _tempCondition;

    private List<SpecialOfferConditionConfig> _configConditions;
    /// <summary>
    /// Maps an offer id to its grouped conditions; it is rebuilt from config on every
    /// CheckAllConditions call.
    /// </summary>
    private Dictionary<string, SpecialOfferCondition> _specialOfferConditions;
		
    /// <summary>
    /// Returns true only when this call started a new offer; the badges are rebuilt either way,
    /// after the check so the module fields are set.
    /// </summary>
    public bool SetSpecialOffers()
    {
        var offer = CheckAllConditions();
        CreateCorrectSpecialOffers();
        return offer;
    }

    private void CreateCorrectSpecialOffers()
    {
        // Destroy is deferred to the end of the frame, so childCount and the indexes stay stable
        // through this loop and the old badges are still present while new ones are added.
        for (int i = 0; i < _specialOfferContent.childCount; i++)
        {
            Destroy(_specialOfferContent.GetChild(i).gameObject);
        }

        var config =  Definitions.GetAll<SpecialOfferConfig>();
        using (var offerIdsModuleEnum = _specialOfferModule.GetActveOffersIds().GetEnumerator())
        {
            while (offerIdsModuleEnum.MoveNext())
            {
                var offerId = offerIdsModuleEnum.Current;
                // First throws if an active id has no config; offers whose Timer is zero get no
                // badge.
                if (config.First(x => x.Id == offerId).Timer != 0)
                {
                    var tempTimer = _specialOfferModule.GetDelayTimerLeft(offerId);
                    // A badge appears only once the module's delay timer for the offer has run
                    // out.
                    if (tempTimer <= 0)
                    {
                        // The badge gets an empty end action; it removes itself when the offer
                        // ends.
                        Instantiate(_specialOfferObject, _specialOfferContent).GetComponent<SpecialOfferItemHUD>().StartOnHUDOffer(offerId, () => { });
                        // CanShowOffer decides whether the popup also opens on its own, in
                        // addition to the badge.
                        if (_specialOfferModule.CanShowOffer(offerId))
                        {
                            ShowOffer(offerId);
                        }
                    }
                }
            }
        }
    }


    private bool CheckAllConditions()
    {		
        GetAllModules();
        LoadAllConditions();
			
        foreach (var offer in _specialOfferConditions)
        {
            // Counts passed conditions in order; the loop breaks at the first failing one.
            var okValue = 0;
            // An offer whose time ran out with no badge to stop it (the game was closed) stops here.
            if (_specialOfferModule.IsOfferActive(offer.Key) && _specialOfferModule.GetShowTimeLeft(offer.Key) <= 0)
            {
                _specialOfferModule.StopOffer(offer.Key);
            }
            // Only inactive offers are evaluated; a running offer is never restarted by this scan.
            if (!_specialOfferModule.IsOfferActive(offer.Key))
            {
                foreach (var cond in offer.Value.Conditions)
                {
                    var check =
                        CheckConditionByType(cond.ConditionType, cond.CompareType, cond.CompareId, cond.CompareCounter, offer.Key);
					
                    if (!check)
                    {
                        break;
                    }
                    okValue++;
                    // The offer starts when the last condition passes: with three conditions,
                    // okValue reaches 3 on the third. If the cooldown is still running, the offer
                    // is skipped and the scan moves on to the next offer.
                    if (okValue == offer.Value.Conditions.Count)
                    {
                        if(_specialOfferModule.GetCooldownTimeLeft(offer.Key) <= 0)
                        {
                            _specialOfferModule.StartOffer(offer.Key);
                            // Returning here means at most one offer starts per call; later offers
                            // in the dictionary wait for the next call.
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// FirstShowOffer is called on the module before the popup opens; SpecialOfferUI.Show then
    /// records the show statistic.
    /// </summary>
    private void ShowOffer(string offerId)
    {
        _specialOfferModule.FirstShowOffer(offerId);
        SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<SpecialOfferUI>().Show(offerId);
    }

    private void GetAllModules()
    {
        _energyModul = UnitySharedLogic.Instance.SharedLogic.Get<EnergyModule>();
        _buildModul = UnitySharedLogic.Instance.SharedLogic.Get<BuildModule>();
        _expModul = UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>();
        _travelModule = UnitySharedLogic.Instance.SharedLogic.Get<RaftTravelModule>();
        _inventoryModule = UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>();
        _statisticModule = UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>();
        _craftModule= UnitySharedLogic.Instance.SharedLogic.Get<CraftModule>();
        _equipmentModule = UnitySharedLogic.Instance.SharedLogic.Get<EquipmentModule>();
        _specialOfferModule = UnitySharedLogic.Instance.SharedLogic.Get<SpecialOfferModule>();
    }

    /// <summary>
    /// Groups config rows by OfferId: two rows for offer A give one entry holding both conditions
    /// in row order. Enum.Parse throws on a ConditionType or CompareType string that names no enum
    /// member.
    /// </summary>
    private void LoadAllConditions()
    {
        _configConditions = Definitions.GetAll<SpecialOfferConditionConfig>();
        _specialOfferConditions = new Dictionary<string, SpecialOfferCondition>();
        
        foreach (var offerCond in _configConditions)
        { 
            SpecialOfferConditionType tempType= (SpecialOfferConditionType)Enum.Parse(typeof(SpecialOfferConditionType), offerCond.ConditionType);
            ConfigUtils.CompareType tempCompType= (ConfigUtils.CompareType)Enum.Parse(typeof(ConfigUtils.CompareType), offerCond.CompareType);
			
            // The existing group is fetched and its list extended; removing and re-adding the key
            // stores the same object again.
            if (_specialOfferConditions.ContainsKey(offerCond.OfferId) && _specialOfferConditions[offerCond.OfferId]!=null)
            {
                _tempCondition = _specialOfferConditions.First(x => x.Key == offerCond.OfferId).Value;
            }
            else
            {
                _tempCondition = new SpecialOfferCondition();
            }
					
            _tempCondition.AddToList(tempType,tempCompType, offerCond.CompareId, offerCond.CompareCounter);
            _specialOfferConditions.Remove(offerCond.OfferId);
            _specialOfferConditions.Add(offerCond.OfferId, _tempCondition);
        }
    }
    
    /// <summary>
    /// Maps one condition row to a check on a game module. BlueprintOpen, TimerBetweenShow and
    /// IsDeadLastTime ignore compareType. The counted kinds pass the module value and
    /// compareCounter to ConfigUtils.CompareByType. An unlisted type throws.
    /// </summary>
    private bool CheckConditionByType(SpecialOfferConditionType conditionType, ConfigUtils.CompareType compareType,string compareId, 
        int compareCounter, string offerId)
    {
        switch (conditionType)
        {
            case SpecialOfferConditionType.BlueprintOpen:
            {
                return _craftModule.IsRecipeOpened(compareId);
            }

            case SpecialOfferConditionType.PlayerLevel:
            {
                return ConfigUtils.CompareByType(compareType, _expModul.GetLvl(), compareCounter);
            }

            // For ItemEquipped, CurrentIsland and SpecialOfferActive only Equal and NotEqual are
            // handled; any other compare type fails the condition.
            case SpecialOfferConditionType.ItemEquipped:
            {
                switch (compareType)
                {
                    case ConfigUtils.CompareType.Equal:
                    {
                        return _equipmentModule.IsEquiped(compareId);
                    }

                    case ConfigUtils.CompareType.NotEqual:
                    {
                        return !_equipmentModule.IsEquiped(compareId);
                    }
                    default:
                    {
                        return false;
                    }
                }
            }

            case SpecialOfferConditionType.InventorySlotsAvaliable:
            {
                return ConfigUtils.CompareByType(compareType, _inventoryModule.GetFreeStacksCount(), compareCounter);
            }
            
            case SpecialOfferConditionType.SpecialOfferShowed:
            {
                // The OfferShow statistic is stored by SpecialOfferUI.Show each time the popup
                // opens.
                return ConfigUtils.CompareByType(compareType,
                    _statisticModule.GetStatisticCount(ActionType.OfferShow, compareId), compareCounter);
            }
            
            case SpecialOfferConditionType.CurrentIsland:
            {
                switch (compareType)
                {
                    case ConfigUtils.CompareType.Equal:
                    {
                        // While the raft is travelling, both Equal and NotEqual fail; otherwise
                        // the travel destination is compared to compareId.
                        return !_travelModule.GetIsTravel() && _travelModule.GetToTravel() == compareId;
                    }

                    case ConfigUtils.CompareType.NotEqual:
                    {
                        return !_travelModule.GetIsTravel() && _travelModule.GetToTravel() != compareId;
                    }
                    default:
                    {
                        return false;
                    }
                }
            }
            
            
            case SpecialOfferConditionType.IslandEntered:
            {
                return ConfigUtils.CompareByType(compareType,
                    _statisticModule.GetStatisticCount(ActionType.Travel, compareId), compareCounter);
            }
            
            case SpecialOfferConditionType.TimerBetweenShow:
            {
                // Passes when the module has no timer object for the offer, or when the cooldown
                // on that object's offer is over.
                var activeOfferObject = _specialOfferModule.GetTimerObject(offerId);
                if (activeOfferObject != null)
                {
                    if (_specialOfferModule.GetCooldownTimeLeft(activeOfferObject.OfferId) > 0)
                        return false;
                    else
                        return true;
                }
				
                return true;
            }

            case SpecialOfferConditionType.SpecialOfferActive:
            {
                switch (compareType)
                {
                    case ConfigUtils.CompareType.Equal:
                    {
                        return _specialOfferModule.IsOfferActive(compareId);
                    }

                    case ConfigUtils.CompareType.NotEqual:
                    {
                        return !_specialOfferModule.IsOfferActive(compareId);
                    }
                    default:
                    {
                        return false;
                    }
                }
            }
            
            case SpecialOfferConditionType.SpecialOfferBought:
            {
                // ItemBought counts are stored by SpecialOfferUI in its purchase callback.
                return ConfigUtils.CompareByType(compareType,
                    _statisticModule.GetStatisticCount(ActionType.ItemBought, compareId), compareCounter);
            }
            
            case SpecialOfferConditionType.IsDeadLastTime:
            {
                // compareCounter is turned into the string key of the temporary stat.
                return _statisticModule.GetTempStats(TemporaryStats.IsDeadLastTime, compareCounter.ToString());
            }

            default:
            {
                throw new ArgumentOutOfRangeException(nameof(conditionType), conditionType, null);
            }
        }
    }
		
		
    /// <summary>
    /// Values are parsed by name from the config ConditionType strings, so renaming a member breaks
    /// the matching config rows.
    /// </summary>
    public enum SpecialOfferConditionType
    {
        BlueprintOpen = 0,
        PlayerLevel = 1,
        ItemEquipped = 2,
        InventorySlotsAvaliable = 3,
        SpecialOfferShowed = 4,
        CurrentIsland = 5,
        IslandEntered = 6,
        TimerBetweenShow = 7,
        SpecialOfferActive = 8,
        SpecialOfferBought = 9,
        IsDeadLastTime = 10
    }
		
    /// <summary>
    /// One offer's conditions; every one must pass for the offer to start.
    /// </summary>
    [Serializable]
    class SpecialOfferCondition
    {
        public string ConditionId;
        public List<Condition> Conditions;
        
        /// <summary>
        /// The list is created lazily, so a group always has at least one condition after its first
        /// row.
        /// </summary>
        public void AddToList(SpecialOfferConditionType conditionType, ConfigUtils.CompareType compareType,string compareId, int compareCounter)
        {
            if (Conditions == null)
            {
                Conditions = new List<Condition>();
            }
            Condition cond = new Condition()
            {
                CompareType = compareType,
                ConditionType = conditionType,
                CompareId = compareId,
                CompareCounter = compareCounter
            };
			
            Conditions.Add(cond);
        }
    }

    /// <summary>
    /// One parsed config row.
    /// </summary>
    class Condition
    {
        public SpecialOfferConditionType ConditionType;
        public ConfigUtils.CompareType CompareType;
        public string CompareId;
        public int CompareCounter;
    }
}
