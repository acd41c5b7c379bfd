/*
 * Wraps a single QuestNotification, instantiated under _root in Awake, behind the notification
 * controller interface. A new quest popup is accepted only when the current one has finished.
 */
using UnityEngine;
using UI.PlayerControls;

namespace SimpleUI
{
	public class QuestNotificationsController : MonoBehaviour, UI.INotifController
	{
		[SerializeField] private UI.NotifType _notifType;
		[SerializeField] private NotificationViewData _notificationSettings;
		[SerializeField] private Transform _root;
		[SerializeField] private GameObject _viewPrefab;

		private QuestNotification _questNotification;

		public UI.NotifType NotifType => _notifType;
		public bool ShowsAny => _questNotification.IsShowing;

		private void Awake()
		{
			SetupNotifications();
		}

		private void SetupNotifications()
		{
			var go = Instantiate(_viewPrefab, _root);
			_questNotification = go.GetComponent<QuestNotification>();
		}

		/// <summary>
		/// Returns false and shows nothing while the popup is still showing or its parent is
		/// inactive. Settings is expected to be a NotifSettingsHIDQuest carrying the quest and
		/// title key.
		/// </summary>
		public bool Show(UI.NotifSettings settings)
		{
			var unsettings = settings as UI.NotifSettingsHIDQuest;
			if (_questNotification.IsShowing)
			{
				return false;
			}

			if (!_questNotification.transform.parent.gameObject.activeInHierarchy)
			{
				return false;
			}

			_questNotification.Show(_notificationSettings, unsettings.Quest, unsettings.TitleLocalizationKey);

			return true;
		}

		public void CancelAll()
		{
			_questNotification.Cancel();
		}
	}
}
