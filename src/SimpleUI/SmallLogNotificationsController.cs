/*
 * Keeps a fixed pool of notification views created in Awake and shows each request on the first
 * idle one. When every view is busy, the first view is reused. ShowsAny reports whether any pooled
 * view is showing, and CancelAll cancels the whole pool.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UI.PlayerControls;

namespace SimpleUI
{
	public class SmallLogNotificationsController : MonoBehaviour, UI.INotifController
	{
		[SerializeField] private UI.NotifType _notifType;
		[SerializeField] private NotificationViewData _notificationSettings;
		/// <summary>
		/// Pool size. With 0 the pool stays empty, and Show then throws.
		/// </summary>
		[SerializeField, Range(0, 10)] private int _notificationsCacheCount;
		[SerializeField] private GameObject _notificationViewPrefab;
		[SerializeField] private Transform _notificationContentRoot;

		private List<NotificationView> _notificationViews;

		public UI.NotifType NotifType => _notifType;

		public bool ShowsAny => _notificationViews.Any(obj => obj.IsShowing);

		private void Awake()
		{
			SetupNotifications();
		}

		private void SetupNotifications()
		{
			_notificationViews = new List<NotificationView>();
			for (int i = 0; i < _notificationsCacheCount; i++)
			{
				var newNotificationView = Instantiate(_notificationViewPrefab, _notificationContentRoot).GetComponent<NotificationView>();
				_notificationViews.Add(newNotificationView);
			}
		}

		public bool Show(UI.NotifSettings settings)
		{
			var text = settings.Text;
			var sprite = settings.Sprite;

			if (_notificationViews.IsNullOrEmpty() || _notificationSettings == null)
			{
				throw new System.NullReferenceException("Notification view array or settings is null. Please ensure you've setted these values correctly or Awake was called");
			}

			var notificationIndex = _notificationViews.FindIndex(notificationView => notificationView.IsShowing == false);
			if (notificationIndex == -1)
			{
				// All views are busy, so view 0 is restarted with the new request. For example,
				// with 3 views all showing, view 0's content is replaced.
				notificationIndex = 0;
			}

			var nextNotificationView = _notificationViews[notificationIndex];

			// Returns false and shows nothing when the content root is inactive.
			if (nextNotificationView.transform.parent.gameObject.activeInHierarchy == false)
			{
				return false;
			}

			nextNotificationView.Show(_notificationSettings, text, sprite);

			return true;
		}

		public void CancelAll()
		{
			foreach (var notificationView in _notificationViews)
			{
				notificationView.Cancel();
			}
		}
	}
}
