using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class PlayerIslandTests
    {
        private readonly ITestOutputHelper _out;
        public PlayerIslandTests(ITestOutputHelper o) { _out = o; }

        private List<string> Exceptions(Action action)
        {
            var errors = new List<string>();
            Application.LogCallback log = (c, s, t) => { if (t == LogType.Exception) errors.Add(c + "\n" + s); };
            Application.logMessageReceived += log;
            try { action(); }
            finally { Application.logMessageReceived -= log; }
            foreach (var e in errors) _out.WriteLine(e);
            return errors;
        }

        [Fact]
        public void EveryIslandSceneTheDataNamesIsEnteredWithItsObjects()
        {
            var logic = Play.Start();
            foreach (var scene in Definitions.GetAll<Island>().Select(i => i.SceneName))
            {
                Assert.Empty(Exceptions(() => { Play.Island(scene); Engine.Frame(); }));
                var map = InslandsMapping.GetMap(scene);
                var state = logic.SharedLogic.Get<IslandObjectsModule>().GetIslandInfo(scene);
                Assert.Equal(map.Objects.Keys.OrderBy(k => k), state.Objects.Keys.OrderBy(k => k));
            }
        }
    }
}
