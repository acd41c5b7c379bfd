using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class PlayerIslandTests
    {
        private readonly ITestOutputHelper _out;
        public PlayerIslandTests(ITestOutputHelper o) { _out = o; }

        [Fact]
        public void EnteringAnIslandLogsNoException()
        {
            var errors = new List<string>();
            Application.LogCallback log = (c, s, t) => { if (t == LogType.Exception) errors.Add(c + "\n" + s); };
            Play.Start();
            Application.logMessageReceived += log;
            try
            {
                Play.Island("HomeLocation");
                Engine.Frame();
            }
            finally
            {
                Application.logMessageReceived -= log;
            }
            foreach (var e in errors) _out.WriteLine(e);
            Assert.Empty(errors);
        }
    }
}
