/*
 * Checks EventManager's typed publish and subscribe. Handlers run in the order they subscribed,
 * only for events of their own type, and stop once they unsubscribe. Subscribing the same handler
 * twice, or subscribing a static method, throws.
 */
using System;
using System.Collections.Generic;
using SharedLogic.Events;
using Xunit;

namespace Game.Tests
{
    public class EventManagerTests
    {
        /// <summary>
        /// Both handlers append to this list, so its order records the order they were called in.
        /// xUnit creates a new instance for each test, so the list starts empty.
        /// </summary>
        private readonly List<string> _received = new List<string>();

        private void First(string e) => _received.Add("first " + e);
        private void Second(string e) => _received.Add("second " + e);

        [Fact]
        public void SubscribersGetEventsInOrderUntilTheyUnsubscribe()
        {
            var events = new EventManager();
            events.SubscribeTo<string>(First);
            events.SubscribeTo<string>(Second);

            events.PushEvent("a");
            events.UnSubscribeTo<string>(First);
            events.PushEvent("b");
            // An int event reaches no string subscriber and adds nothing.
            events.PushEvent(1);

            Assert.Equal(new[] { "first a", "second a", "second b" }, _received);
            // Only Second is still subscribed for string events.
            Assert.Equal(1, events.SubscribedCount<string>());
        }

        [Fact]
        public void SubscribingTwiceOrAStaticHandlerIsRefused()
        {
            var events = new EventManager();
            events.SubscribeTo<string>(First);

            Assert.Throws<Exception>(() => events.SubscribeTo<string>(First));
            Assert.Throws<NotImplementedException>(() => events.SubscribeTo<string>(Console.WriteLine));
        }
    }
}
