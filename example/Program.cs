using System;
using ConcreteSharedLogic.src;
using Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

/// <summary>
/// Plays the engine's part for the game's first scene, SceneLoader, and no more: the scene's only
/// object carries SceneLoader; frames run until the game has loaded its first game scene, then the
/// game quits the way the engine quits it, so it saves. The argument is the persistentDataPath.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        var started = Start(args.Length > 0 ? args[0] : "persistentData");
        Console.WriteLine(started
            ? "Loaded " + SceneManager.GetActiveScene().name + " after " + Time.frameCount + " frames"
            : "No game scene after " + Time.frameCount + " frames");
        Engine.Quit();
        return started ? 0 : 1;
    }

    public static bool Start(string persistentDataPath)
    {
        Engine.PersistentDataPath = persistentDataPath;
        Engine.SceneContents["SceneLoader"] = () => Object.Instantiate(Resources.Load<GameObject>("SceneLoader")).name = "SceneLoader";
        Engine.Boot("SceneLoader", typeof(SceneLoader).Assembly);
        return RunUntilGameSceneLoaded();
    }

    public static bool RunUntilGameSceneLoaded()
    {
        return Engine.RunUntil(GameSceneLoaded, 3000);
    }

    private static bool GameSceneLoaded()
    {
        var scene = SceneManager.GetActiveScene().name;
        return UnitySharedLogic.HasInstance && UnitySharedLogic.Instance.IsInitialized && (scene == "HomeLocation" || scene == "globalMap_1");
    }
}
