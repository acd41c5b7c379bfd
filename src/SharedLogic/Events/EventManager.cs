/*
 * Type-keyed publish/subscribe hub that stores each handler as a target reference plus its
 * MethodInfo. PushEvent invokes, by reflection, every handler registered for the exact static type
 * T whose target is still alive, then drops entries that are dead or were unsubscribed.
 * UnSubscribeTo only nulls an entry, leaving its removal to the next push of that type. Handlers
 * without a target are rejected on both subscribe and unsubscribe.
 */
using System;
using System.Collections.Generic;

namespace SharedLogic.Events
{
    public class EventManager : IEventManager
    {
        private Dictionary<Type, List<ActionContainer>> _cache;

        public EventManager()
        {
            _cache = new Dictionary<Type, List<ActionContainer>>();
        }

        private bool IsTargetAlive(ActionContainer container)
        {
            return container != null && container.TargetReference.IsAlive && container.TargetReference.Target != null;

        }

        private bool IsTargetAlive(WeakReference reference)
        {
            return reference.IsAlive && reference.Target != null;
        }

        public void PushEvent<T>(T eventData)
        {
            var typeT = typeof(T);
            if (!_cache.ContainsKey(typeT))
            {
                return;
            }

            var actions = _cache[typeT];
            // The count is captured once, so handlers added during this push are not called until
            // the next one; dead entries are nulled in place rather than removed, so indexes stay
            // valid during the loop.
            for (int i = 0, count = actions.Count; i != count; i++)
            {
                var action = actions[i];
                if (IsTargetAlive(action))
                {
                    // MethodInfo.Invoke wraps a handler's exception in TargetInvocationException,
                    // which ends this loop and skips the compaction below.
                    action.Method.Invoke(action.TargetReference.Target, new object[] { eventData });
                }
                else
                {
                    actions[i] = null;
                }
            }
       
            // Compacts out entries nulled here or by UnSubscribeTo.
            actions.RemoveAll(delegate (ActionContainer x) { return x == null; });
        }


        public void SubscribeTo<T>(Action<T> eventHadler)
        {
            if (eventHadler.Target == null)
            {
                throw new NotImplementedException("Delegate does not contain a reference to the Target.Events for static delegates that does not contains links for non-static objects not implemented.");
            }
            var typeT = typeof(T);
            AddTypeToCashIfNotExists<T>();
            // Duplicates are judged by the same target and the same method, so one object may
            // subscribe two different methods but not the same method twice.
            if (IsSubscribed(eventHadler))
            {
                throw new Exception("Already subscribed to this event");
            }
            _cache[typeT].Add(new ActionContainer(eventHadler.Target, eventHadler.Method));
        }

        private void AddTypeToCashIfNotExists<T>()
        {
            var typeT = typeof(T);
            if (!_cache.ContainsKey(typeT))
            {
                _cache.Add(typeT, new List<ActionContainer>());
            }
        }

        public void UnSubscribeTo<T>(Action<T> eventHadler)
        {
            if (eventHadler.Target == null)
            {
                throw new NotImplementedException("Delegate does not contain a reference to the Target.Events for static delegates that does not contains links for non-static objects not implemented.");
            }

            var typeT = typeof(T);
            if (!_cache.ContainsKey(typeT))
            {
                return;
            }

            var actions = _cache[typeT];
            // Only the first matching live entry is nulled; the list is compacted on the next
            // PushEvent.
            for (var i = 0; i != actions.Count; i++)
            {
                var action = actions[i];
                if (IsTargetAlive(action) && IsEqual(eventHadler, action))
                {
                    actions[i] = null;
                    break;
                }
            }
        }

        private static bool IsEqual<T>(Action<T> eventHadler, ActionContainer container)
        {
            // Both targets are typed object, so == compares them by reference.
            return container.TargetReference.Target == eventHadler.Target && container.Method == eventHadler.Method;
        }

        /// <summary>
        /// Counts only entries whose target is alive, so entries that are nulled or dead and still
        /// awaiting compaction are left out.
        /// </summary>
        public int SubscribedCount<T>()
        {
            var typeT = typeof(T);
            if (_cache.ContainsKey(typeT))
            {
                var actions = _cache[typeT];
                var count = 0;
                for (var i = 0; i != actions.Count; i++)
                {
                    var action = actions[i];
                    if (IsTargetAlive(action))
                    {
                        count++;
                    }
                }

                return count;
            }

            return 0;
        }

        public bool IsSubscribed<T>(Action<T> eventHadler)
        {
            var typeT = typeof(T);
            if (_cache.ContainsKey(typeT))
            {
                var actions = _cache[typeT];
                for (var i = 0; i != actions.Count; i++)
                {
                    var action = actions[i];
                    if (IsTargetAlive(action) && IsEqual(eventHadler, action))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
