using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ConcreteSharedLogic.src;
using Core;
using IslandGeneration;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>Starts the game in this process as example/ does, and starts it again from its save.</summary>
    internal static class Play
    {
        public static string Folder;

        public static UnitySharedLogic Start()
        {
            Folder = Path.Combine(Path.GetTempPath(), "raft-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            return Restart();
        }

        /// <summary>Quits as the engine does (the game saves), then starts again from the same folder.</summary>
        public static UnitySharedLogic Restart()
        {
            Engine.Quit();
            // A new process starts with no scene chosen yet and no notification queued.
            typeof(SceneLoader).GetField("_sceneToLoad", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            UI.Notifications.Queue.Clear();
            SingletonMonoBehaviours.DestroyAll();
            Engine.DestroyAll();
            Assert.True(Program.Start(Folder));
            return UnitySharedLogic.Instance;
        }

        /// <summary>Enters an island as the game does (SceneLoader.Load).</summary>
        public static void Island(string scene)
        {
            SceneContents(scene);
            SceneLoader.Load(scene);
            Engine.Frame();
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == scene, 3000));
            Engine.Frame();
        }

        /// <summary>
        /// The engine's part of an island scene: its own objects that the code finds there, its spawn
        /// points, main camera and IslandMapTool.
        /// </summary>
        public static void SceneContents(string scene)
        {
            Engine.SceneContents[scene] = () =>
            {
                new GameObject("PlayerSpawn") { tag = "PlayerSpawn" };
                new GameObject("RaftSpawn") { tag = "RaftSpawn" };
                new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
                new GameObject("IslandMapTool", typeof(IslandMapTool));
            };
        }

        /// <summary>A private or serialized field of an object, its own or its base type's, as the engine fills it.</summary>
        public static FieldInfo FieldOf(object owner, string name)
        {
            for (var type = owner.GetType(); ; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                {
                    return field;
                }
            }
        }

        public static T Field<T>(object owner, string name) => (T)FieldOf(owner, name).GetValue(owner);

        public static void Set(object owner, string name, object value) => FieldOf(owner, name).SetValue(owner, value);

        /// <summary>Places the building preview with the panel's Place. Physics casts hit nothing here: the test gives
        /// what the foundation beside it gives, before the press and again after it.</summary>
        public static void PlaceBeside(Core.Building.BuildUnit preview, Core.Building.BuildUnit found)
        {
            Action support = () =>
            {
                preview.SetStability(found.GetStability() * 0.5f);
                Set(preview.GetStabilityUnit(), "_parentTrans", found.transform);
            };
            support();
            CustomInput.CustomButton.AllButtons["Build"].Release();
            Engine.Frame();
            support();
        }

        /// <summary>Waits until the running craft's end on the clock: only then does the craft complete.</summary>
        public static void WaitForCraft()
        {
            var craft = UnitySharedLogic.Instance.SharedLogic.Get<SharedLogic.ConcreteSharedLogic.src.Modules.CraftModule>().GetState().ActiveProcess;
            System.Threading.Thread.Sleep((int)(craft.EndTimestamp - SharedLogic.SharedLogic.src.Core.SharedTime.GetTimestamp()));
        }
    }

    /// <summary>A test class that collects the exceptions the game logs while one of its tests runs.</summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly List<string> Exceptions = new List<string>();

        protected GameTest()
        {
            Application.logMessageReceived += Log;
        }

        public virtual void Dispose()
        {
            Application.logMessageReceived -= Log;
        }

        private void Log(string condition, string stackTrace, LogType type)
        {
            if (type == LogType.Exception)
            {
                Exceptions.Add(condition + "\n" + stackTrace);
            }
        }
    }
}
