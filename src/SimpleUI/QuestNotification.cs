/*
 * Shows one animated quest popup with the quest name, a title and rewards, then hides itself. Show
 * stops running tweens, resets the view, fills texts and reward slots, and starts paired fade and
 * slide tweens; the delayed halves of those tweens deactivate the object. OnPointerClick closes
 * the popup early with a short tween, and Cancel hides it at once. IsShowing becomes true in Show
 * and false when a closing tween finishes or Cancel runs, and callers read it to decide whether
 * the popup is free.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using static ConcreteSharedLogic.Modules.QuestModule;
using ConcreteSharedLogic.src.Items;
using UI.PlayerControls;

namespace SimpleUI
{
	public class QuestNotification : MonoBehaviour
	{
		[SerializeField] private Button _btnClose;
		[SerializeField] private Text _questName;
		[SerializeField] private Text _title;
		[SerializeField] private QuestRewardItem[] _items;
		[SerializeField] private QuestRewardItem _andAnotherSlot;

		[SerializeField] private Transform _transformToMove;

		/// <summary>
		/// Kept from the last Show so OnPointerClick and Cancel know where to slide back to.
		/// </summary>
		private NotificationViewData _data = null;
		private CanvasGroup _canvasGroup = null;

		public bool IsShowing { get; private set; }

		private void Awake()
		{
			_btnClose.onClick.AddListener(OnPointerClick);

			_canvasGroup = GetComponent<CanvasGroup>();
			// Needs a CanvasGroup on the same object, because the alpha is set right after; the
			// view starts hidden and transparent.
			SetDefaultSettings();
		}

		private void SetDefaultSettings()
		{
			if (_transformToMove == null)
			{
				_transformToMove = transform;
			}
			gameObject.SetActive(false);

			for (int i = 0; i != _items.Length; i++) _items[i].gameObject.SetActive(false);
			_andAnotherSlot.gameObject.SetActive(false);

			_canvasGroup.alpha = 0;
		}

		public void Show(NotificationViewData data, Quest quest, string titleLocalizationKey)
		{
			_data = data;
			// Stops any running show or hide tweens so a new Show restarts cleanly and is not
			// finished off by the old delayed hide.
			DOTween.Kill(gameObject, false);
			_canvasGroup.DOKill(false);
			_transformToMove.DOKill(false);

			SetDefaultSettings();

			UpdateTexts(quest, titleLocalizationKey);
			SetQuestReward(quest);
			IsShowing = true;
			gameObject.SetActive(true);

			_transformToMove.localPosition = data.MovementStartPos;

			_canvasGroup.DOFade(1.0f, data.ShowTime);
			// Both fades start now, but the fade-out only begins after DelayTime. When DelayTime
			// is longer than ShowTime, the popup stays fully visible in between.
			_canvasGroup.DOFade(0.0f, data.HideTime).SetDelay(data.DelayTime);

			_transformToMove.DOLocalMove(Vector3.zero, data.ShowTime);
			// Slides back to the start position after the delay; its completion is what marks the
			// popup as no longer showing.
			_transformToMove.DOLocalMove(data.MovementStartPos, data.HideTime)
				.SetDelay(data.DelayTime).OnComplete(() =>
				   {
					   IsShowing = false;
					   gameObject.SetActive(false);
				   });
		}

		private void UpdateTexts(Quest quest, string titleLocalizationKey)
		{
			_questName.text = GameLocalization.Localize(quest.QuestKeyName);
			_title.text = GameLocalization.Localize(titleLocalizationKey);
		}

		private void SetQuestReward(Quest quest)
		{
			// Rewards are gathered as key to amount, with exp and money added only when non-zero.
			// An item key equal to exp or money makes Add throw.
			var answerDict = new Dictionary<string, int>();

			if (quest.QuestRewardExp != 0)
				answerDict.Add("exp", quest.QuestRewardExp);

			if (quest.QuestRewardMoney != 0)
				answerDict.Add("money", quest.QuestRewardMoney);

			foreach (var kvp in quest.QuestRewardItem)
				answerDict.Add(kvp.Key, kvp.Value);

			var itemCnt = _items.Length;
			var counter = 0;

			foreach (var kvp in answerDict)
			{
				// Overflow example: with 3 slots and 5 rewards, the fourth reward reaches here
				// with counter 3. stillLeft is 5 - 2 = 3, slot 2 is hidden again, and the extra
				// slot shows +3 next to the first two rewards.
				if (counter >= itemCnt)
				{
					var totalCnt = answerDict.Count;
					if (totalCnt <= counter)
						break;

					var stillLeft = totalCnt - (itemCnt - 1);
					_items[counter - 1].gameObject.SetActive(false);
					_andAnotherSlot.gameObject.SetActive(true);
					_andAnotherSlot.SetQuestReward(null, string.Format("+{0}", stillLeft));

					break;
				}

				if (kvp.Key == "exp")
					_items[counter].SetQuestReward(GameItem.LoadIcon("exp_icon"), kvp.Value);
				else if (kvp.Key == "money")
					_items[counter].SetQuestReward(GameItem.LoadIcon("coins_icon"), kvp.Value);
				else
					_items[counter].SetQuestReward(Definitions.Get<GameItem>(kvp.Key).LoadIcon(), kvp.Value);
				
				_items[counter].gameObject.SetActive(true);

				counter++;
			}
		}

		public void OnPointerClick()
		{
			DOTween.Kill(gameObject, false);
			_canvasGroup.DOKill(false);
			_transformToMove.DOKill(false);

			// Closes over a fixed 0.27 seconds, whatever hide time is configured.
			_canvasGroup.DOFade(0.0f, 0.27f);
			_transformToMove.DOLocalMove(_data.MovementStartPos, 0.27f).OnComplete(
				() =>
				{
					IsShowing = false;
					gameObject.SetActive(false);
				});
		}

		public void Cancel()
		{
			if (IsShowing == false)
				return;

			DOTween.Kill(gameObject, false);
			_canvasGroup.DOKill(false);
			_transformToMove.DOKill(false);

			// Snaps back with no tween; alpha is left as is and reset by the next Show.
			_transformToMove.localPosition = _data.MovementStartPos;
			IsShowing = false;
			gameObject.SetActive(false);
		}
	}
}
