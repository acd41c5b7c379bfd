/*
 * Drives the HUD panel for the tracked quest and the mentor dialog queue. OnEnable hooks statistic
 * changes, quest parameter events and settings updates, and OnDisable removes them. ShowQuest and
 * HideQuest open and close the panel and swap the toggle button's listener between them.
 * SetQuestCondition builds one condition row per quest condition, and UpdateQuestConditions
 * refreshes those rows in place. Each frame, Update shows one queued dialog line, hides the dialog
 * while threats are present, retries quest completion every 10 seconds and auto-tracks a quest
 * when none is tracked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Settings;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.Modules;
using Core.Character.AI;
using SimpleUI;
using UnityEngine;
using UnityEngine.UI;

public class HUDQuestManager : PopUp
{

	[SerializeField] private Button _openCloseButton;
	[SerializeField] private GameObject QuestPanel;
	[SerializeField] private Image _openCloseImage;
	[SerializeField] private Text _questName;
	[SerializeField] private Text _takeRewardQuestName;
	[SerializeField] private Transform _conditionPanel;
	[SerializeField] private GameObject _conditionObject;
	[SerializeField] private List<QuestConditionHUD> _hudConditions;
	[SerializeField] private GameObject _questConditionParent;
	[SerializeField] private QuestCompletedUI _questCompletedUI;
	[SerializeField] private Text _takeRewardQuestCompleteName;

	/// <summary>
	/// Localization keys for dialog lines, filled by UpdateTrackedQuest. Update shows them one at a
	/// time, only when no dialog is open.
	/// </summary>
	private List<string> _messageQueue = new List<string>();
	/// <summary>
	/// Starts at 2 so that on the first frame with no tracked quest, adding deltaTime passes the
	/// 2-second check and TakeNewQuest runs at once.
	/// </summary>
	private float _timer = 2f;
	private QuestModule _questModule;
	private float _showEffectTimer;
	private bool _canShowEffect;

	private void OnEnable()
	{
		_questModule = UnitySharedLogic.Instance.SharedLogic.Get<QuestModule>();
		UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().onStatsChanged += UpdateQuestConditions;
		UnitySharedLogic.Instance.SharedLogic.EventManager.SubscribeTo<ParameterQuestUpdatedEvent>(TrackedQuestUpdatedHandler);
		SettingsController.onSettingsUpdated += SetQuestInfo;
		StartCheckTrackedQuest();
	}

	protected override void Start()
	{
		base.Start();
		// Clears any listeners set up earlier so the button has exactly one toggle handler plus
		// the sound.
		_openCloseButton.onClick.RemoveAllListeners();
		_openCloseButton.onClick.AddListener(ShowQuest);
		_openCloseButton.onClick.AddListener(PlayGUISound);
		StartCheckTrackedQuest();
	}

	private void StartCheckTrackedQuest()
	{
		if (_questModule.GetTrackedQuest() == null)
		{
			QuestPanel.SetActive(false);
			HideQuest();
			return;
		}
		ShowQuest();
	}

	private void OnDisable()
	{
		SettingsController.onSettingsUpdated -= SetQuestInfo;
		if (UnitySharedLogic.HasInstance && UnitySharedLogic.Instance.IsInitialized)
		{
			UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().onStatsChanged -= UpdateQuestConditions;
			if (_questModule != null)
				UnitySharedLogic.Instance.SharedLogic.EventManager.UnSubscribeTo<ParameterQuestUpdatedEvent>(TrackedQuestUpdatedHandler);
		}
		if (Core.Stats.SharedLogicPlayerStats.PlayerStats != null)
		{
			Core.Stats.SharedLogicPlayerStats.PlayerStats.OnDie.RemoveListener(HideDialog);
		}
		HideDialog();
	}

	private void Update()
	{
		base.Update();
		// Dialog.Show is assumed to set Dialog.Instance, so only one queued line is shown until
		// that dialog is gone.
		if (_messageQueue.Count > 0 && Dialog.Instance == null)
		{
			Sprite avatar = Resources.Load<Sprite>("Tutorial/amulet");
			Dialog.Show(GameLocalization.Localize("tutorial_mentor_name2"), GameLocalization.Localize(_messageQueue[0]),
				avatar);
			_messageQueue.RemoveAt(0);
		}

		if (Dialog.Instance != null)
		{
			if (!Dialog.Instance.gameObject.activeSelf)
			{
				// Re-enables the dialog every frame, then the checks below hide it again in the
				// same frame while a threat or a dead or missing player remains. As a result the
				// dialog is visible only when none apply.
				Dialog.Instance.gameObject.SetActive(true);
			}

			bool isAggressiveHumanoid = false;
			for (int i = 0; i < HumanoidInput.HumanoidEnemyList.Count; i++)
			{
				if (!HumanoidInput.HumanoidEnemyList[i].IsAgressive) continue;
				if (Dialog.Instance.gameObject.activeSelf)
				{
					Dialog.Instance.gameObject.SetActive(false);
				}
				isAggressiveHumanoid = true;
				break;
			}
			if (!isAggressiveHumanoid)
			{
				// Aggressive UnSafety enemies are checked only when no aggressive humanoid was
				// found, because that case has already hidden the dialog.
				for (int i = 0; i < UnSafetyInput.UnSafetyEnemyList.Count; i++)
				{
					if (!UnSafetyInput.UnSafetyEnemyList[i].IsAgressive) continue;
					if (!Dialog.Instance.gameObject.activeSelf)
					{
						break;
					}
					Dialog.Instance.gameObject.SetActive(false);
					break;
				}
			}

			if (Core.Stats.SharedLogicPlayerStats.PlayerStats != null && Core.Stats.SharedLogicPlayerStats.PlayerStats.IsDied())
			{
				if (Dialog.Instance.gameObject.activeSelf)
				{
					Dialog.Instance.gameObject.SetActive(false);
				}
			}
			else if (Core.Stats.SharedLogicPlayerStats.PlayerStats == null)
			{
				if (Dialog.Instance.gameObject.activeSelf)
				{
					Dialog.Instance.gameObject.SetActive(false);
				}
			}
		}
		_showEffectTimer += Time.deltaTime;
		// Every 10 seconds this allows the completion effect again and rechecks completion, so a
		// finished quest replays its effect about every 10 seconds.
		if (_showEffectTimer > 10f)
		{
			_canShowEffect = true;
			CheckIsCompleted();
			_showEffectTimer = 0f;
		}

		if (_questModule.GetTrackedQuest() == null)
		{
			_timer += Time.deltaTime;
			if (_timer > 2f)
			{
				TakeNewQuest();
				_timer = 0f;
			}
		}
	}

	private void HideDialog()
	{
		if (Dialog.Instance != null && Dialog.Instance.gameObject.activeSelf)
		{
			Dialog.Instance.gameObject.SetActive(false);
		}
	}

	private void TakeNewQuest()
	{
		// Tracks the first active quest for which any of the three checks holds. The method
		// returns at once so only one quest gets tracked.
		if (_questModule.GetTrackedQuest() == null && _questModule.GetActiveQuests().Count > 0)
		{
			foreach (var quest in _questModule.GetActiveQuests())
			{
				if (!_questModule.GetQuestState(QuestModule.QuestParameterType.IsSeen, quest.QuestId)
					|| _questModule.GetQuestState(QuestModule.QuestParameterType.IsCompleted, quest.QuestId)
					|| _questModule.GetQuestState(QuestModule.QuestParameterType.IsRewardTaken, quest.QuestId))
				{
					_questModule.SetQuestState(QuestModule.QuestParameterType.IsTracked, quest.QuestId, true);
					return;
				}
			}
		}
	}

	private void HideQuest()
	{
		_openCloseButton.onClick.RemoveAllListeners();
		_openCloseButton.onClick.AddListener(ShowQuest);
		_openCloseButton.onClick.AddListener(PlayGUISound);
		// A scale of -1 on every axis mirrors the toggle icon, marking the closed state. ShowQuest
		// sets it back to +1.
		_openCloseImage.rectTransform.localScale = - Vector3.one;
		DisableWindow();
	}

	private void ShowQuest()
	{
		SetQuestInfo();
		_openCloseButton.onClick.RemoveAllListeners();
		_openCloseButton.onClick.AddListener(HideQuest);
		_openCloseButton.onClick.AddListener(PlayGUISound);
		_openCloseImage.rectTransform.localScale = Vector3.one;
		QuestPanel.SetActive(true);
		ShowWindow();
	}

	private void SetQuestInfo()
	{
		var quest = _questModule.GetTrackedQuest();
		if (quest != null)
		{
			_questName.text = GameLocalization.Localize(quest.QuestKeyName);
			_takeRewardQuestName.text = _questName.text;
			SetQuestCondition(quest);
			CheckIsCompleted();
		}
	}

	private void SetQuestCondition(QuestModule.Quest quest)
	{
		for (int i = 0; i < _conditionPanel.childCount; i++)
		{
			// Destroy only takes effect at the end of the frame, so the old rows are still
			// children while the new ones are added.
			Destroy(_conditionPanel.GetChild(i).gameObject);
		}
		
		var conditionsToMove = new List<Transform>();

		// A fresh list, so UpdateQuestConditions only finds rows built for the current quest.
		_hudConditions = new List<QuestConditionHUD>();

		foreach (var condition in quest.QuestConditions)
		{
			var conditionItem = Instantiate(_conditionObject, _conditionPanel, false);
			// Progress is the sum of the statistic counts for all the condition's item ids, minus
			// the count saved when the quest started. For example, counts 3 and 4 with a start
			// count of 5 give progress 2.
			var itemsCount = 0;
			foreach (var itemId in condition.Value.ItemIds)
			{
				itemsCount += UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>()
					.GetStatisticCount(condition.Value.Type, itemId);
			}
			var startCount = UnitySharedLogic.Instance.SharedLogic.Get<QuestModule>().GetQuestStartCounters(quest.QuestId, condition.Key);
			var conditionHud = conditionItem.GetComponent<QuestConditionHUD>();
			conditionHud.ConditionId = condition.Key;
			conditionHud.SetCondition(itemsCount - startCount, condition.Value.Counter, condition.Value, false);

			// Conditions that are already met are moved below the unmet ones after the loop.
			if (itemsCount - startCount >= condition.Value.Counter)
				conditionsToMove.Add(conditionItem.transform);

			_hudConditions.Add(conditionItem.GetComponent<QuestConditionHUD>());
		}

		foreach (var condition in conditionsToMove)
		{
			condition.transform.SetAsLastSibling();
		}
	}

	private void UpdateQuestConditions()
	{
		var quest = _questModule.GetTrackedQuest();
		if (quest != null && !CheckIsCompleted())
		{
			foreach (var cond in quest.QuestConditions)
			{
				var itemsCount = 0;
				foreach (var itemId in cond.Value.ItemIds)
				{
					itemsCount += UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>()
						.GetStatisticCount(cond.Value.Type, itemId);
				}
				var startCount = UnitySharedLogic.Instance.SharedLogic.Get<QuestModule>().GetQuestStartCounters(quest.QuestId, cond.Key);
				// First throws if no row has this ConditionId, so SetQuestCondition must already
				// have built the rows for this quest. The last argument marks the row as met when
				// progress reaches Counter.
				_hudConditions.First(x => x.ConditionId == cond.Key).SetCondition(itemsCount - startCount, cond.Value.Counter, cond.Value, itemsCount - startCount >= cond.Value.Counter);
			}
		}
	}

	private void TrackedQuestUpdatedHandler(ParameterQuestUpdatedEvent eventData)
	{
		UpdateTrackedQuest(eventData.QuestParameterType, eventData.QuestID, eventData.StateValue);
	}

	private void UpdateTrackedQuest(QuestModule.QuestParameterType type, string questId, bool value)
	{
		// The event's bool value is used only for IsTracked.
		switch (type)
		{
			case QuestModule.QuestParameterType.IsTaken:
				for (int i = 0; i < _questModule.GetQuestByID(questId).QuestDialogueStart.Length; i++)
				{
					_messageQueue.Add(_questModule.GetQuestByID(questId).QuestDialogueStart[i]);
				}
				break;
			case QuestModule.QuestParameterType.IsRewardTaken:
				// Closes the panel only when the quest whose reward was taken is the one being
				// tracked. Its closing dialogue is queued either way.
				if (_questModule.GetTrackedQuest() != null && _questModule.GetTrackedQuest().QuestId == questId)
				{
					HideQuest();
					QuestPanel.SetActive(false);
				}
				for (int i = 0; i < _questModule.GetQuestByID(questId).QuestDialogueEnd.Length; i++)
				{
					_messageQueue.Add(_questModule.GetQuestByID(questId).QuestDialogueEnd[i]);
				}
				break;
			case QuestModule.QuestParameterType.IsTracked:
				if (value)
				{
					ShowQuest();
				}
				else
				{
					HideQuest();
				}
				QuestPanel.SetActive(value);
				break;
		}
	}

	private bool CheckIsCompleted()
	{
		var quest = _questModule.GetTrackedQuest();
		if (quest == null) return false;
		// Copies the name from _takeRewardQuestName, which SetQuestInfo fills before calling this
		// method.
		_takeRewardQuestCompleteName.text = _takeRewardQuestName.text;
		// Asks the module to re-evaluate the quest before reading its IsCompleted state.
		_questModule.CheckQuestCompleted(quest);
		if (_questModule.GetQuestState(QuestModule.QuestParameterType.IsCompleted, quest.QuestId))
		{
			_questCompletedUI.gameObject.SetActive(true);
			_questConditionParent.SetActive(false);
			ShowWindow();
			// The effect plays once per allowance. The flag is set again by the 10-second timer in
			// Update or after a check that finds the quest incomplete.
			if (_canShowEffect)
			{
				_questCompletedUI.ShowEffect();
				_canShowEffect = false;
				_showEffectTimer = 0f;
			}
			return true;
		}
		_questCompletedUI.gameObject.SetActive(false);
		_questConditionParent.SetActive(true);
		_canShowEffect = true;
		return false;
	}

	private void UpdateQuestConditions(ActionType type, string itemId, int count)
	{
		var quest = _questModule.GetTrackedQuest();
		// Refreshes the rows only if the changed item belongs to one of the tracked quest's
		// conditions.
		if (quest != null && !CheckIsCompleted() && quest.QuestConditions.Any(x => x.Value.ItemIds.Contains(itemId)))
		{
			UpdateQuestConditions();
		}
	}

	private void PlayGUISound()
	{
		MasterAudio.PlaySound("GUI (1)");
	}
}
