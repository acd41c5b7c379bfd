/*
 * Global first-in, first-out queue of pending notifications, filled by game events and drained by
 * NotificationsManager.
 */
using System.Collections.Generic;

namespace UI
{
    public static class Notifications
    {
        public static Queue<NotifSettings> Queue = new Queue<NotifSettings>();

        public static void Add(NotifSettings log)
        {
            Queue.Enqueue(log);
        }

        /// <summary>
        /// Queue.Dequeue throws on an empty queue, so check Queue.Count first.
        /// </summary>
        public static NotifSettings Get()
        {
            return Queue.Dequeue();
        }
    }
}
