/*
 * Typed publish-subscribe contract: handlers register per event type T, and PushEvent hands
 * eventData to the handlers for T.
 */
using System;

namespace SharedLogic.Events
{
    public interface IEventManager
    {
        void PushEvent<T>(T eventData);
        void SubscribeTo<T>(Action<T> eventHadler);
        void UnSubscribeTo<T>(Action<T> eventHadler);
        int SubscribedCount<T>();
        bool IsSubscribed<T>(Action<T> eventHadler);
    }
}
