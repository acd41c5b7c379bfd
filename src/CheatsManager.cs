/*
 * Builds a debug panel that turns button clicks and dropdown selections into direct calls on the
 * shared game-logic modules reached through UnitySharedLogic.Instance.SharedLogic. Awake fills the
 * scene, item, quest, special-offer and event-island dropdowns from Definitions and keeps a
 * parallel list of ids for each. Each handler reads its dropdown's selected index and looks up the
 * id at that index in the matching list. Every button listener is cleared before it is added, and
 * the object is then kept across scene loads. Update rewrites a text field every frame with the
 * shared clock and its server offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using Core;
using DG.Tweening;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.SharedLogic.src.Core;
using Tutorial;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable RedundantDelegateCreation
// ReSharper disable RedundantNameQualifier

public class CheatsManager : MonoBehaviour
{
    [SerializeField] private Button _doDamageButton;
    [SerializeField] private Button _healButton;
    [SerializeField] private Button _addThirstButton;
    [SerializeField] private Button _removeThirstButton;
    [SerializeField] private Button _hungerAddButton;
    [SerializeField] private Button _hungerRemoveButton;
    [SerializeField] private Button _addEnergyButton;
    [SerializeField] private Button _removeEnergyButton;
    [SerializeField] private Button _loadSceneButton;
    [SerializeField] private Button _addExpButton;
    [SerializeField] private Button _addLevelButton;
    [SerializeField] private Button _deleteSaveButton;
    [SerializeField] private Button _skipTutorButton;

    [SerializeField] private Button _addCoinsButton;
    [SerializeField] private Button _removeCoinsButton;
    [SerializeField] private Button _addBlackCoinsButton;
    [SerializeField] private Button _removeBlackCoinsButton;
    [SerializeField] private Button _clearCoins;
    [SerializeField] private Button _addTimeButton;
    [SerializeField] private Button _addTimeButtonDay;

    /// <summary>
    /// Scene option entries built once in SetAllButtonsAndLists and handed to _dropdown, in the
    /// same order as _sceneNames.
    /// </summary>
    private List<Dropdown.OptionData> _dropOptionDatas;

    /// <summary>
    /// Indexed by _dropdown.value in LoadScene; entry 0 is always "globalMap_1", followed by island
    /// scenes in the order Definitions returns them, without repeats.
    /// </summary>
    private List<string> _sceneNames;

    [SerializeField] private Dropdown _dropdown;

    /// <summary>
    /// Sorted item ids in the same order as the _itemsDropdown options, so the dropdown index picks
    /// the id in AddItems and AddItemsToMailbox.
    /// </summary>
    private List<string> _itemIds;
    [SerializeField] private Dropdown _itemsDropdown;

    [SerializeField] private Button _add10;
    [SerializeField] private Button _add20;
    [SerializeField] private Button _add100;
    [SerializeField] private Button _addItemsToMailbox;
    [SerializeField] private InputField _addItemsInputField;


    /// <summary>
    /// Sorted quest ids parallel to the _questsDropdown options, read by TakeQuest.
    /// </summary>
    private List<string> _questsIDs;
    [SerializeField] private Dropdown _questsDropdown;
    [SerializeField] private Button _completeTrackedQuest;
    [SerializeField] private Button _takeQuest;
    [SerializeField] Button _speedUp;
    [SerializeField] Button _invisibleMode;

    [SerializeField] Dropdown _specialOffersDropdown;
    [SerializeField] Button _startOfferBtn;
    [SerializeField] Button _stopeOfferBtn;
    /// <summary>
    /// Sorted special offer ids parallel to the _specialOffersDropdown options, read by StartOffer
    /// and StopeOffer.
    /// </summary>
    private List<string> _specialOffersIDs;

    [SerializeField] private Dropdown _eventIslandsDropdown;
    [SerializeField] private Button _activateEventIslandBtn;
    [SerializeField] private Button _deactivateEventIslandBtn;
    /// <summary>
    /// Sorted island names parallel to the _eventIslandsDropdown options; each name is also the key
    /// matched against RandomIslandConfig.IslandName on activation.
    /// </summary>
    private List<string> _eventIslandsIDs;

    [SerializeField] private Text _timeDataText;

    private void Awake()
    {
        // Lists and listeners are built before DontDestroyOnLoad, and Awake runs once per
        // instance, so the surviving panel keeps the lists built from the definitions loaded at
        // that moment.
        SetAllButtonsAndLists();
        DontDestroyOnLoad(gameObject);
    }

    private void SetAllButtonsAndLists()
    {
        // Island scenes are collected with a linear Exists check, so several islands sharing one
        // scene give a single entry, and an island whose scene is "globalMap_1" adds no second
        // copy.
        List<Island> islands = Definitions.GetAll<Island>();
        _sceneNames = new List<string>();
        _sceneNames.Add("globalMap_1");
        foreach (var island in islands)
        {
            if (!_sceneNames.Exists(x => x == island.SceneName))
            {
                _sceneNames.Add(island.SceneName);
            }
        }

        _dropOptionDatas = new List<Dropdown.OptionData>();
        // Clearing the options before AddOptions makes _dropdown's indices line up exactly with
        // _sceneNames.
        _dropdown.options = new List<Dropdown.OptionData>();
        foreach (var sceneName in _sceneNames)
        {
            _dropOptionDatas.Add(new Dropdown.OptionData(sceneName));
        }

        _dropdown.AddOptions(_dropOptionDatas);

        var itemIds = Definitions.GetAllGameitemsNames().ToList();
        // Sorting before both the options and _itemIds are filled keeps them in the same order;
        // ids "b","a" become option 0 "a" and option 1 "b", with _itemIds ["a","b"].
        itemIds.Sort();
        _itemsDropdown.options = new List<Dropdown.OptionData>();
        _itemIds = new List<string>();
        foreach (var itemId in itemIds)
        {
            _itemsDropdown.options.Add(new Dropdown.OptionData(itemId));
            _itemIds.Add(itemId);
        }

        var quests = Definitions.GetAll<QuestConfig>();
        _questsDropdown.options = new List<Dropdown.OptionData>();
        _questsIDs = new List<string>();
        foreach (var quest in quests)
        {
            _questsIDs.Add(quest.Id);
        }

        // Sorting happens before the options are created, so option index i always names
        // _questsIDs[i].
        _questsIDs.Sort();
        foreach (var quest in _questsIDs)
        {
            _questsDropdown.options.Add(new Dropdown.OptionData(quest));
        }

        // RemoveAllListeners drops listeners added from code, so running this setup again would
        // not stack duplicate handlers; listeners assigned in the Inspector are not removed by it.
        _takeQuest.onClick.RemoveAllListeners();
        _takeQuest.onClick.AddListener(TakeQuest);

        var specialOffers = Definitions.GetAll<SpecialOfferConfig>();
        _specialOffersDropdown.options = new List<Dropdown.OptionData>();
        _specialOffersIDs = new List<string>();
        foreach (var offer in specialOffers)
        {
            _specialOffersIDs.Add(offer.Id);
        }

        _specialOffersIDs.Sort();
        foreach (var offerID in _specialOffersIDs)
        {
            _specialOffersDropdown.options.Add(new Dropdown.OptionData(offerID));
        }

        _startOfferBtn.onClick.RemoveAllListeners();
        _startOfferBtn.onClick.AddListener(StartOffer);
        _stopeOfferBtn.onClick.RemoveAllListeners();
        _stopeOfferBtn.onClick.AddListener(StopeOffer);

        var randomIslands = Definitions.GetAll<RandomIslandConfig>();
        _eventIslandsDropdown.options = new List<Dropdown.OptionData>();
        _eventIslandsIDs = new List<string>();
        foreach (var event_Islande in randomIslands)
        {
            _eventIslandsIDs.Add(event_Islande.IslandName);
        }

        _eventIslandsIDs.Sort();

        foreach (var event_ID in _eventIslandsIDs)
        {
            _eventIslandsDropdown.options.Add(new Dropdown.OptionData(event_ID));
        }

        _activateEventIslandBtn.onClick.RemoveAllListeners();
        _activateEventIslandBtn.onClick.AddListener(ActivateEventIsland);
        _deactivateEventIslandBtn.onClick.RemoveAllListeners();
        _deactivateEventIslandBtn.onClick.AddListener(DeactivateEventIsland);

        //movementSpeed
        _speedUp.onClick.RemoveAllListeners();
        _speedUp.onClick.AddListener(() =>
        {
            UnitySharedLogic.Instance.SharedLogic.Get<EquipmentModule>().SetCheatingMovement();
        });
        //invisibility
        _invisibleMode.onClick.RemoveAllListeners();
        _invisibleMode.onClick.AddListener(() =>
        {
            SetPlayerInvisible();
        });

        _completeTrackedQuest.onClick.RemoveAllListeners();
        _completeTrackedQuest.onClick.AddListener(CompleteQuest);

        _doDamageButton.onClick.RemoveAllListeners();
        // Damage and heal share DoDamage; the heal button passes -10 to the same
        // ProceedCrystalDamage call.
        _doDamageButton.onClick.AddListener(() => DoDamage(10));

        _healButton.onClick.RemoveAllListeners();
        _healButton.onClick.AddListener(() => DoDamage(-10));

        _addThirstButton.onClick.RemoveAllListeners();
        _addThirstButton.onClick.AddListener(() => Thirst(10));

        _removeThirstButton.onClick.RemoveAllListeners();
        _removeThirstButton.onClick.AddListener(() => Thirst(-10));

        _hungerAddButton.onClick.RemoveAllListeners();
        _hungerAddButton.onClick.AddListener(() => Hunger(10));

        _hungerRemoveButton.onClick.RemoveAllListeners();
        _hungerRemoveButton.onClick.AddListener(() => Hunger(-10));

        _addEnergyButton.onClick.RemoveAllListeners();
        _addEnergyButton.onClick.AddListener(() => Energy(10));

        _removeEnergyButton.onClick.RemoveAllListeners();
        _removeEnergyButton.onClick.AddListener(() => Energy(-10));

        _loadSceneButton.onClick.RemoveAllListeners();
        _loadSceneButton.onClick.AddListener(LoadScene);

        _addExpButton.onClick.RemoveAllListeners();
        _addExpButton.onClick.AddListener(() => AddExp(100));

        _addLevelButton.onClick.RemoveAllListeners();
        _addLevelButton.onClick.AddListener(AddLevel);

        _add10.onClick.RemoveAllListeners();
        // These three buttons pass amounts of 1, 10 and 20 to AddItems.
        _add10.onClick.AddListener(() => AddItems(1));

        _add20.onClick.RemoveAllListeners();
        _add20.onClick.AddListener(() => AddItems(10));

        _add100.onClick.RemoveAllListeners();
        _add100.onClick.AddListener(() => AddItems(20));

        _addItemsToMailbox.onClick.RemoveAllListeners();
        _addItemsToMailbox.onClick.AddListener(AddItemsToMailbox);
        _deleteSaveButton.onClick.RemoveAllListeners();
        _deleteSaveButton.onClick.AddListener(() => UnitySharedLogic.Instance.DeleteSave());

        _skipTutorButton.onClick.RemoveAllListeners();
        _skipTutorButton.onClick.AddListener(
            () =>
            {
                // The tutorial is ended in two places. If the scene has a TutorialManager, it is
                // moved to Completed. The TutorialModule step is set to Completed in either case,
                // so the skip still reaches shared state when no manager is present.
                TutorialManager tutorialManager =
                    FindObjectOfType<TutorialManager>();

                if (tutorialManager != null)
                {
                    tutorialManager.ChangeStep(TutorialStep.Completed);
                }

                UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().SetStep(TutorialStep.Completed);
            });

        _addCoinsButton.onClick.RemoveAllListeners();
        _addCoinsButton.onClick.AddListener(
            () => { UnitySharedLogic.Instance.SharedLogic.Get<MoneyModule>().AddMoney(1); });

        _removeCoinsButton.onClick.RemoveAllListeners();
        _removeCoinsButton.onClick.AddListener(
            () => { UnitySharedLogic.Instance.SharedLogic.Get<MoneyModule>().SpendMoney(1); });

        _addBlackCoinsButton.onClick.RemoveAllListeners();
        _addBlackCoinsButton.onClick.AddListener(
            () => { UnitySharedLogic.Instance.SharedLogic.Get<BlackMarkModule>().AddMark(1); });

        _removeBlackCoinsButton.onClick.RemoveAllListeners();
        _removeBlackCoinsButton.onClick.AddListener(
            () => { UnitySharedLogic.Instance.SharedLogic.Get<BlackMarkModule>().SpendMarks(1); });

        _clearCoins.onClick.RemoveAllListeners();
        _clearCoins.onClick.AddListener(
            () =>
            {
                // Spends the whole current balance of each currency, marks first and then money,
                // whose amount is cast to uint for SpendMoney.
                BlackMarkModule blackMarkModule = UnitySharedLogic.Instance.SharedLogic.Get<BlackMarkModule>();
                blackMarkModule.SpendMarks(blackMarkModule.GetMarksAmount());
                MoneyModule moneyModule = UnitySharedLogic.Instance.SharedLogic.Get<MoneyModule>();
                moneyModule.SpendMoney((uint)moneyModule.GetMoneyAmount());
            });
    }

    /// <summary>
    /// Fetched anew on every call; DoDamage, Thirst and Hunger each call it twice, once for the
    /// null check and once for the action.
    /// </summary>
    private PlayerStatsModule GetSharedLogicPlayerStats()
    {
        return UnitySharedLogic.Instance.SharedLogic.Get<PlayerStatsModule>();
    }

    private void SetPlayerInvisible()
    {
    }

    private void DoDamage(int damage)
    {
        // When the module is null, an error is logged and the stat change is skipped.
        if (GetSharedLogicPlayerStats() == null)
        {
            Debug.LogError("CANT FIND PLAYER ON SCENE");
            return;
        }

        GetSharedLogicPlayerStats().ProceedCrystalDamage(damage);
    }

    private void Thirst(int thirst)
    {
        if (GetSharedLogicPlayerStats() == null)
        {
            Debug.LogError("CANT FIND PLAYER ON SCENE");
            return;
        }

        GetSharedLogicPlayerStats().AddThirst(thirst);
    }

    private void Hunger(int hunger)
    {
        if (GetSharedLogicPlayerStats() == null)
        {
            Debug.LogError("CANT FIND PLAYER ON SCENE");
            return;
        }

        GetSharedLogicPlayerStats().AddHunger(hunger);
    }

    /// <summary>
    /// For each QuestRequiresConfig row of the quest, the stored strings are parsed into ActionType
    /// and CompareType and passed to SetRequiresStats. Enum.Parse throws ArgumentException for a
    /// name that is not in the enum, which stops the remaining rows.
    /// </summary>
    private void TakeQuestLogic(string questId)
    {
        var requires = Definitions.GetAll<QuestRequiresConfig>().Where(x => x.QuestId == questId);
        foreach (var require in requires)
        {
            ActionType conditionType = (ActionType) Enum.Parse(typeof(ActionType), require.QuestRequiresType);
            ConfigUtils.CompareType compareType = (ConfigUtils.CompareType) Enum.Parse(typeof(ConfigUtils.CompareType), require.CompareType);
            SetRequiresStats(conditionType, compareType, require.Requirement);
        }
    }

    /// <summary>
    /// Stores the Counter of every condition row under its parsed ActionType, once for each item id
    /// in that row, so StatisticModule holds the values the conditions compare against. A row with
    /// no ItemIds stores nothing.
    /// </summary>
    private void Complete(string questId)
    {
        var conditions = Definitions.GetAll<QuestConditionsConfig>();
        var conds = conditions.Where(x => x.QuestId == questId);

        var statistic = UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>();

        foreach (var cond in conds)
        {
            var type = (ActionType) Enum.Parse(typeof(ActionType), cond.ActionType);
            foreach (var id in cond.ItemIds)
            {
                statistic.StoreStatitic(type, id, cond.Counter);
            }
        }
    }

    /// <summary>
    /// Each supported condition type is pushed to a value that meets the comparison; any other
    /// ActionType throws, which ends TakeQuestLogic at that row.
    /// </summary>
    private void SetRequiresStats(ActionType conditionType, ConfigUtils.CompareType compareType, string counter)
    {
        switch (conditionType)
        {
            case ActionType.PlayerEnergy:
                EnergyModule energyModule = UnitySharedLogic.Instance.SharedLogic.Get<EnergyModule>();
                energyModule.SpendEnergy(100);
                // After 100 energy is spent, the reward depends on the comparison. For counter
                // "5", Less and NotEqual add 4; LessEqual, Equal and GreaterEqual add 5; Greater
                // adds 6. A counter that is not an integer makes int.Parse throw FormatException.
                switch (compareType)
                {
                    case ConfigUtils.CompareType.Less:
                        energyModule.AddEnergyReward(int.Parse(counter) - 1);
                        break;
                    case ConfigUtils.CompareType.LessEqual:
                        energyModule.AddEnergyReward(int.Parse(counter));
                        break;
                    case ConfigUtils.CompareType.Equal:
                        energyModule.AddEnergyReward(int.Parse(counter));
                        break;
                    case ConfigUtils.CompareType.NotEqual:
                        energyModule.AddEnergyReward(int.Parse(counter) - 1);
                        break;
                    case ConfigUtils.CompareType.GreaterEqual:
                        energyModule.AddEnergyReward(int.Parse(counter));
                        break;
                    case ConfigUtils.CompareType.Greater:
                        energyModule.AddEnergyReward(int.Parse(counter) + 1);
                        break;
                }

                break;
            case ActionType.PlayerLevel:
                // Level requirements are met by granting a fixed 1000000 experience, whatever the
                // compare type or counter.
                UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>().AddExp(1000000);
                break;
            case ActionType.QuestComplete:
                // For QuestComplete, counter is read as a quest id, and that quest's IsRewardTaken
                // flag is set to true.
                UnitySharedLogic.Instance.SharedLogic.Get<QuestModule>().SetQuestState(QuestModule.QuestParameterType.IsRewardTaken, counter, true);
                break;
            default:
                throw new Exception("Condition Type is not valid!");
        }
    }

    private void Energy(int energy)
    {
        // The positive and negative amounts from the two energy buttons both go through BuyEnergy.
        UnitySharedLogic.Instance.SharedLogic.Get<EnergyModule>().BuyEnergy(energy);
    }

    private void LoadScene()
    {
        // The selected index maps straight into _sceneNames because both were built in the same
        // order.
        SceneLoader.Load(_sceneNames[_dropdown.value]);
    }

    private void AddItems(int counter)
    {        
        UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Add(_itemIds[_itemsDropdown.value], counter, 0, 1f);
    }

    private void AddItemsToMailbox()
    {
        // int.Parse throws FormatException on empty or non-numeric input, so nothing is mailed in
        // that case.
        int count = int.Parse(_addItemsInputField.text);

        // Ids containing "lootbox" go to AddLootbox with -1 as the last argument. Other items go
        // to AddItem with 60*60*24*30 = 2,592,000, the number of seconds in thirty days.
        if (_itemIds[_itemsDropdown.value].Contains("lootbox"))
        {
            UnitySharedLogic.Instance.SharedLogic.Get<MailStorageModule>().AddLootbox(_itemIds[_itemsDropdown.value], count, "Cheat", true, -1);
        }
        else
        {
            UnitySharedLogic.Instance.SharedLogic.Get<MailStorageModule>()
                .AddItem(_itemIds[_itemsDropdown.value], count, "Cheat", false, 60 * 60 * 24 * 30);
        }
    }

    private void StartOffer()
    {
        string id = _specialOffersIDs[_specialOffersDropdown.value];
        UnitySharedLogic.Instance.SharedLogic.Get<SpecialOfferModule>().StartOffer(id);
        // After the module starts the offer, a SpecialOfferManager found in the scene is told to
        // refresh its offers; StopeOffer does no such refresh.
        SpecialOfferManager specialOfferManager = FindObjectOfType<SpecialOfferManager>();

        if (specialOfferManager != null)
        {
            specialOfferManager.SetSpecialOffers();
        }
    }

    private void StopeOffer()
    {
        string id = _specialOffersIDs[_specialOffersDropdown.value];
        UnitySharedLogic.Instance.SharedLogic.Get<SpecialOfferModule>().StopOffer(id);
    }

    private void ActivateEventIsland()
    {
        string id = _eventIslandsIDs[_eventIslandsDropdown.value];
        // First throws InvalidOperationException if no config carries this name; the names in the
        // list came from these same configs during Awake.
        RandomIslandConfig island = Definitions.GetAll<RandomIslandConfig>().First(x=>x.IslandName==id);
        // The island is started with its config's LifeTime, and CheckAllIslands is then called on
        // the same module.
        UnitySharedLogic.Instance.SharedLogic.Get<RandomIslandsGeneratorModule>().StartRandomIsland(id, island.LifeTime,0);
        UnitySharedLogic.Instance.SharedLogic.Get<RandomIslandsGeneratorModule>().CheckAllIslands();
        
    }

    private void DeactivateEventIsland()
    {
        string id = _eventIslandsIDs[_eventIslandsDropdown.value];
        UnitySharedLogic.Instance.SharedLogic.Get<RandomIslandsGeneratorModule>().DeactivateRandomIsland(id);
    }

    private void TakeQuest()
    {
        TakeQuestLogic(_questsIDs[_questsDropdown.value]);
    }

    private void CompleteQuest()
    {
        // Completes whichever quest the QuestModule is tracking, not the quest selected in the
        // dropdown.
        Complete(UnitySharedLogic.Instance.SharedLogic.Get<QuestModule>().GetTrackedQuest().QuestId);
    }

    private void AddExp(int counter)
    {
        UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>().AddExp(counter);
    }

    private void AddLevel()
    {
        ExperienceModule experienceModule = UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>();
        // Adds exactly the gap between ExpToNextLvl and current XP; with ExpToNextLvl() at 250 and
        // GetXP() at 180, AddExp receives 70.
        experienceModule.AddExp(experienceModule.ExpToNextLvl() - (int)experienceModule.GetXP());
    }
    
    private void Update()
    {
        // The "F" format gives the full date and long time pattern of the current culture, and the
        // second line shows GetDiffWithServer divided by 1000.
        _timeDataText.text = SharedTime.GetDateTime().ToString("F") + Environment.NewLine + SharedTime.GetDiffWithServer/1000;
    }
}
