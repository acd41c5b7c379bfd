/*
 * Keeps a pool of NotificationView instances under _root and shows a text notification on the
 * first idle one. Awake builds the pool. Show scans the children of _root, while CancelAll and
 * ShowsAny work on the list of views that Awake created.
 */
using System.Collections.Generic;
using UI;
using UI.PlayerControls;
using UnityEngine;
using System.Linq;

namespace SimpleUI
{
    public class LogNotificationsController : MonoBehaviour, INotifController
    {
        [SerializeField, Range(0, 10)]
        private int _notificationsCacheCount = 3;

        [SerializeField]
        private NotifType _notifType;
        public NotifType NotifType => _notifType;

        private List<NotificationView> _notifications = new List<NotificationView>();

        [SerializeField] private NotificationViewData _notificationSettings;
        [SerializeField] private Transform _root;
        [SerializeField] private GameObject _viewPrefab;

        public bool ShowsAny => _notifications.Any(obj => obj.IsShowing);

        private void Awake() {
            
            SetupNotifications();
        }

        private void SetupNotifications()
        {
            // Creates _notificationsCacheCount views, from 0 to 10; with 0, nothing is created
            // here.
            for (int i = _notificationsCacheCount; i > 0; --i)
            {
                var view = Instantiate(_viewPrefab, _root).GetComponent<NotificationView>();
                _notifications.Add(view);
            }
        }

        /// <summary>
        /// Returns false when every child is still showing, so the message is dropped rather than
        /// queued. Only settings.Text is used, and every view gets the shared _notificationSettings
        /// timings.
        /// </summary>
        public bool Show(NotifSettings settings)
        {
            for (int i = 0; i != _root.childCount; ++i)
            {
                NotificationView notif = _root.GetChild(i).GetComponent<NotificationView>();
                if (!notif.IsShowing)
                {
                    notif.Show(_notificationSettings, settings.Text);
                    return true;
                }
            }

            return false;
        }

        public void CancelAll() {
            foreach(NotificationView nw in _notifications) {
                nw.Cancel();
            }
        }
    }
}
