/*
 * Start-up tests: one runs Example.dll twice as a child process on a new folder, expecting the
 * first run to create the save and start state and the second to load it unchanged; the other
 * deletes the save in the running game and expects a fresh state, and a new save on quit. The
 * assembly attribute runs tests one at a time, since they drive static state such as Engine and
 * UnitySharedLogic.Instance.
 */
using System;
using System.Diagnostics;
using System.IO;
using ConcreteSharedLogic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public class StartTests
    {
        private static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "raft-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        private static string RunExample(string folder)
        {
            // DOTNET_HOST_PATH, when set, names the dotnet host running the tests; otherwise
            // dotnet is looked up on PATH.
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                RedirectStandardOutput = true,
                WorkingDirectory = AppContext.BaseDirectory
            };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Example.dll"));
            start.ArgumentList.Add(folder);
            using (var process = Process.Start(start))
            {
                // All output is read before waiting for exit, so the child can't block on a full
                // output pipe.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // The child's output becomes the failure message.
                Assert.True(process.ExitCode == 0, output);
                Assert.DoesNotContain("[Exception]", output);
                return output;
            }
        }

        /// <summary>
        /// Loads save.bin into a new core and returns the first mail item's StartTime; throws if
        /// the save has no mail.
        /// </summary>
        private static long SavedMailTime(string folder)
        {
            var saved = ConcreteSLCreater.CreateNewSharedLogic(File.ReadAllBytes(Path.Combine(folder, "save.bin")));
            return saved.Get<MailStorageModule>().GetAllItems()[0].StartTime;
        }

        [Fact]
        public void AFirstRunCreatesTheSaveAndASecondRunLoadsIt()
        {
            var folder = NewFolder();

            var first = RunExample(folder);
            var mailTime = SavedMailTime(folder);
            var second = RunExample(folder);

            Assert.Contains("Loaded globalMap_1", first);
            Assert.Contains("startState", first);
            Assert.Contains("Loaded globalMap_1", second);
            Assert.DoesNotContain("startState", second);
            // The same mail time shows the second run loaded the mail rather than creating it
            // again.
            Assert.Equal(mailTime, SavedMailTime(folder));
        }

        [Fact]
        public void DeletingTheSaveStartsAFreshState()
        {
            var exceptions = 0;
            // Counts only log messages of type Exception; it is subscribed after Play.Start, so
            // start-up logs are left out.
            Application.LogCallback count = (condition, stackTrace, type) => exceptions += type == LogType.Exception ? 1 : 0;
            Play.Start();
            var folder = Play.Folder;
            Application.logMessageReceived += count;
            UnitySharedLogic.Instance.Save();
            var before = UnitySharedLogic.Instance.SharedLogic;
            // Coins are added after the save, so a fresh state must also drop unsaved changes.
            before.Get<MoneyModule>().AddMoney(500);

            UnitySharedLogic.Instance.DeleteSave();

            Assert.False(File.Exists(Path.Combine(folder, "save.bin")));
            Assert.True(Program.RunUntilGameSceneLoaded());
            var after = UnitySharedLogic.Instance.SharedLogic;
            Assert.NotSame(before, after);
            // After the reload the coins equal a brand-new core's, not the 500 added.
            Assert.Equal(ConcreteSLCreater.CreateNewSharedLogic().Get<MoneyModule>().GetMoneyAmount(), after.Get<MoneyModule>().GetMoneyAmount());
            // Quitting writes save.bin again for the new state.
            Engine.Quit();
            Assert.True(File.Exists(Path.Combine(folder, "save.bin")));
            Application.logMessageReceived -= count;
            Assert.Equal(0, exceptions);
        }
    }
}
