/*
 * Drives the quest screen. It builds one list entry per active quest from the shared QuestModule,
 * keeps one quest selected with its details shown, and swaps the Track and Collect Reward buttons
 * to match that quest's stored state. Start waits one frame, fetches the module and runs the first
 * Configure; after that, each OnEnable rebuilds the list, because Configure sets _initialized.
 * Selecting, tracking and collecting each write their flag to QuestModule first and then refresh
 * the entries and buttons from what the module returns. A separate pair of tabs switches between
 * the quest and daily containers, and Update polls the daily-reward module to show its
 * notification marker.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ConcreteSharedLogic.Modules;
using TMPro;
using ConcreteSharedLogic.src;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine.Events;
using Localization;

public class QuestManagerUI : MonoBehaviour
{
    [SerializeField] private Transform _questListPanel = null;
    [SerializeField] private GameObject _noQuestPanel = null;

    [SerializeField] private GameObject _questListObject = null;
    /// <summary>
    /// Maps each active quest to its list entry. It is rebuilt from scratch on every Configure, and
    /// every lookup by _currentQuest or by a chosen quest goes through it.
    /// </summary>
    [SerializeField] private Dictionary<QuestModule.Quest, QuestItem> _allQuestsList = null;
    [SerializeField] private QuestInfoIU _questInfo = null;

    [SerializeField] private Button _trackButton = null;
    [SerializeField] private TextMeshProUGUI _trackButtonText = null;
    [SerializeField] private Button _collectRewardButton = null;
    [SerializeField] private Button _exitButton = null;

    private QuestModule _questModule = null;
    /// <summary>
    /// The quest whose details are shown; the Track button acts on this quest.
    /// </summary>
    private QuestModule.Quest _currentQuest = null;

    private bool _initialized = false;

    private enum QuestDailyState { none, quest, daily};
    /// <summary>
    /// Starts at the default value none, so the first SetState call in Awake is not skipped by the
    /// same-state check.
    /// </summary>
    private QuestDailyState _questDailyState;

    [SerializeField] private Button _questToggleButton = null;
    [SerializeField] private Image _questToggleInActive = null;
    [SerializeField] private GameObject _questContainer = null;
    [SerializeField] private Button _dailyToggleButton = null;
    [SerializeField] private Image _dailyToggleInActive = null;
    [SerializeField] private GameObject _dailyContainer = null;
    [SerializeField] private GameObject _dailyRewardNotifObject = null;

    private void Awake()
    {
        SetState(QuestDailyState.quest);

        _questToggleButton.onClick.RemoveAllListeners();
        _questToggleButton.onClick.AddListener(() => SetState(QuestDailyState.quest));
        _dailyToggleButton.onClick.RemoveAllListeners();
        _dailyToggleButton.onClick.AddListener(() => SetState(QuestDailyState.daily));
    }

    /// <summary>
    /// Shows one tab's container together with the other tab's inactive overlay; for example, daily
    /// hides the quest container and enables _questToggleInActive. Returns at once when the state
    /// is unchanged.
    /// </summary>
    private void SetState(QuestDailyState newState)
    {
        if (_questDailyState == newState)
        {
            return;
        }

        switch (newState)
        {
            case QuestDailyState.quest:
                _questToggleInActive.enabled = false;
                _questContainer.gameObject.SetActive(true);
                _dailyToggleInActive.enabled = true;
                _dailyContainer.gameObject.SetActive(false);
                break;
            case QuestDailyState.daily:
                _questToggleInActive.enabled = true;
                _questContainer.gameObject.SetActive(false);
                _dailyToggleInActive.enabled = false;
                _dailyContainer.gameObject.SetActive(true);
                break;
            default:
                throw new NotImplementedException(newState.ToString());
        }
    }

    private void OnEnable()
    {
        // Before the first Configure has run, the module has not been fetched yet, so nothing is
        // done here; later reopenings rebuild the list so it reflects progress made while the
        // screen was hidden.
        if (_initialized)
        {
            Configure();
        }
    }

    /// <summary>
    /// Runs as a coroutine and waits for the end of the first frame before fetching QuestModule, so
    /// Configure never runs before the module is in hand.
    /// </summary>
    IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();

        _questModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<QuestModule>();

        _exitButton.onClick.RemoveAllListeners();
        // Closing resets UnityCallSDK.Instance.index to 0 and hides this screen; OnEnable rebuilds
        // it the next time it is shown.
        _exitButton.onClick.AddListener(() => { UnityCallSDK.Instance.index = 0; this.gameObject.SetActive(false);});
        _exitButton.onClick.AddListener(PlayGUISound);
        Configure();
    }

    void Configure()
    {
        _allQuestsList = new Dictionary<QuestModule.Quest, QuestItem>();

        // Destroy is deferred to the end of the frame, so childCount does not shrink while this
        // loop runs and every old entry gets removed; the new entries are added beside the old
        // ones in the meantime.
        for (int i = 0; i < _questListPanel.transform.childCount; i++)
        {
            Destroy(_questListPanel.GetChild(i).gameObject);
        }


        foreach (QuestModule.Quest quest in _questModule.GetActiveQuests())
        {
            GameObject questItem = Instantiate(_questListObject, _questListPanel.transform, false);
            // True when the quest has not been seen yet; passed to the entry so it can mark new
            // quests.
            bool isSeenQuest = !_questModule.GetQuestState(QuestModule.QuestParameterType.IsSeen, quest.QuestId);
            QuestItem tempQuestItem = questItem.GetComponent<QuestItem>();

            // Each entry gets two callbacks: one fills the info panel with this quest, and the
            // other selects it through ChooseQuest.
            tempQuestItem.SetQuest(quest.QuestIconName, quest.QuestKeyName, isSeenQuest, () => _questInfo.SetQuestInfo(quest), () => ChooseQuest(quest));
            tempQuestItem.SetTrackedHighlight(_questModule.GetQuestState(QuestModule.QuestParameterType.IsTracked, quest.QuestId));
            tempQuestItem.SetQuestCompleted(_questModule.CheckQuestCompleted(quest));

            // Guards against a quest that GetActiveQuests returns twice; only the first entry for
            // that quest is recorded in the map.
            if (!_allQuestsList.ContainsKey(quest))
            {
                _allQuestsList.Add(quest, questItem.GetComponent<QuestItem>());
            }
        }

        _noQuestPanel.SetActive(_allQuestsList.Count == 0);

        _initialized = true;

        // With no active quests the info panel and both buttons are hidden; OnEnable still
        // rebuilds the list when the screen is shown again.
        if (_allQuestsList.Count == 0)
        {
            _questInfo.DisableInfoPanel();
            _trackButton.gameObject.SetActive(false);
            _collectRewardButton.gameObject.SetActive(false);
            return;
        }

        // The tracked quest is preferred as the initial selection; otherwise the first entry in
        // the map is used.
        QuestModule.Quest tempQuestStart = _questModule.GetTrackedQuest() != null ? _questModule.GetTrackedQuest() : _allQuestsList.First().Key;

        ChooseQuest(tempQuestStart);
    }

    /// <summary>
    /// Refreshes the entries in place when the active quest count still matches the map, and falls
    /// back to a full rebuild when it does not. It finishes by selecting the first quest in the
    /// map, not the tracked one.
    /// </summary>
    void UpdateQuestStates()
    {
        if (_questModule.GetActiveQuests().Count != _allQuestsList.Count)
        {
            Configure();
            return;
        }

        foreach (KeyValuePair<QuestModule.Quest, QuestItem> questItem in _allQuestsList)
        {
            bool isSeenQuest = !_questModule.GetQuestState(QuestModule.QuestParameterType.IsSeen, questItem.Key.QuestId);

            questItem.Value.SetQuest(questItem.Key.QuestIconName, questItem.Key.QuestKeyName, isSeenQuest, () => _questInfo.SetQuestInfo(questItem.Key), () => ChooseQuest(questItem.Key));
            questItem.Value.SetTrackedHighlight(_questModule.GetQuestState(QuestModule.QuestParameterType.IsTracked, questItem.Key.QuestId));
            questItem.Value.SetQuestCompleted(_questModule.CheckQuestCompleted(questItem.Key));
        }

        ChooseQuest(_allQuestsList.First().Key);

    }

    void SetChosenQuestTracked(bool state)
    {
        // Does nothing when the list is empty. Otherwise every tracked highlight is cleared before
        // the new state is set, so at most one entry shows as tracked, and the flag is stored in
        // QuestModule for _currentQuest only.
        if (_allQuestsList.Count > 0)
        {
            foreach (KeyValuePair<QuestModule.Quest, QuestItem> questItem in _allQuestsList)
            {
                questItem.Value.SetTrackedHighlight(false);
            }

            _questModule.SetQuestState(QuestModule.QuestParameterType.IsTracked, _currentQuest.QuestId, state);
            _allQuestsList[_currentQuest].SetTrackedHighlight(state);

            // Rebinds the Track button so its next click performs the opposite action.
            UpdateButtons(_currentQuest);
        }
    }

    /// <summary>
    /// Only the chosen entry keeps its highlight. The quest is marked as seen in QuestModule before
    /// the flag is read back, so SetNotificationQuest receives false and the entry's new-quest
    /// marker is cleared on first selection.
    /// </summary>
    void ChooseQuest(QuestModule.Quest quest)
    {
        foreach (KeyValuePair<QuestModule.Quest, QuestItem> questItem in _allQuestsList)
        {
            questItem.Value.HighlighQuest(false);
        }

        if (!_questModule.GetQuestState(QuestModule.QuestParameterType.IsSeen, quest.QuestId))
        {
            _questModule.SetQuestState(QuestModule.QuestParameterType.IsSeen, quest.QuestId, true);
        }

        _currentQuest = quest;

        _questInfo.SetQuestInfo(quest);
        _allQuestsList[quest].HighlighQuest(true);
        _allQuestsList[quest].SetNotificationQuest(!_questModule.GetQuestState(QuestModule.QuestParameterType.IsSeen, quest.QuestId));

        UpdateButtons(quest);
    }

    /// <summary>
    /// The collect listener is replaced only when the quest is completed. For an unfinished quest
    /// the old listener stays, but SetButtonsState hides that button.
    /// </summary>
    void UpdateButtons(QuestModule.Quest quest)
    {
        if (_questModule.GetQuestState(QuestModule.QuestParameterType.IsCompleted, quest.QuestId))
        {
            _collectRewardButton.onClick.RemoveAllListeners();
            _collectRewardButton.onClick.AddListener(() => CollectReward(quest));
            _collectRewardButton.onClick.AddListener(PlayGUISound);
        }

        if (!_questModule.GetQuestState(QuestModule.QuestParameterType.IsTracked, quest.QuestId))
        {
            // The label text is set to a localization key, and the LocalizedLabel is then asked to
            // cache that key and localize it.
            _trackButtonText.text = "track_quest";
            _trackButtonText.GetComponent<LocalizedLabel>().CacheKey();
            _trackButtonText.GetComponent<LocalizedLabel>().Localize();

            _trackButton.onClick.RemoveAllListeners();
            _trackButton.onClick.AddListener(() => SetChosenQuestTracked(true));
            _trackButton.onClick.AddListener(PlayGUISound);
        }
        else
        {
            _trackButtonText.text = "stop_track_quest";
            _trackButtonText.GetComponent<LocalizedLabel>().CacheKey();
            _trackButtonText.GetComponent<LocalizedLabel>().Localize();

            _trackButton.onClick.RemoveAllListeners();
            _trackButton.onClick.AddListener(() => SetChosenQuestTracked(false));
            _trackButton.onClick.AddListener(PlayGUISound);
        }

        SetButtonsState(_questModule.GetQuestState(QuestModule.QuestParameterType.IsCompleted, quest.QuestId));
    }

    /// <summary>
    /// Completed quests show only Collect Reward, and unfinished quests show only Track.
    /// </summary>
    void SetButtonsState(bool isCompleted)
    {
        _collectRewardButton.gameObject.SetActive(isCompleted);
        _trackButton.gameObject.SetActive(!isCompleted);
    }

    void CollectReward(QuestModule.Quest quest)
    {
        // After the module grants the reward, the list is rebuilt and the quest that Configure
        // then selects is marked as tracked.
        SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<QuestModule>().CollectReward(quest.QuestId);

        Configure();
        SetChosenQuestTracked(true);
    }

    private void PlayGUISound()
    {
        MasterAudio.PlaySound("GUI (1)");
    }

    void Update()
    {
        // Polled every frame: the daily-reward marker shows only when TimeToNextReward() returns
        // exactly 0.
        _dailyRewardNotifObject.gameObject.SetActive(SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic
            .Get<DailyRewardsModule>().TimeToNextReward() == 0);
    }
}
