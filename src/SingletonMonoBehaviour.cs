/*
 * Provides one lazily created, scene-persistent instance per component type. Instance first
 * searches the scene, then instantiates a prefab from Resources/Singletones named after the type,
 * and otherwise adds the component to a new GameObject; created objects get a "~" name prefix.
 * Awake keeps the first instance, registers it in a shared list and marks it DontDestroyOnLoad,
 * while later copies destroy their own GameObject. DestroyAll tears down every registered
 * singleton and turns lazy creation back on.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

public abstract class SinglethonDestoryhandler : MonoBehaviour
{
    /// <summary>
    /// The flag is declared in a non-generic base, so every singleton type shares it. After any
    /// current instance is destroyed, no type's Instance getter creates a new object until
    /// DestroyAll resets the flag.
    /// </summary>
    public static bool IsDestroyed;
}

public class SingletonMonoBehaviour<T> : SinglethonDestoryhandler where T : Component
{
    protected static T _instance;

    public static T Instance
    {
        get
        {
            // The comparison uses Unity's overloaded null check, so a destroyed instance also
            // counts as null here.
            if (_instance == null && !IsDestroyed)
            {
                _instance = FindObjectOfType<T>();

                if (_instance == null)
                {
                    var resource = Resources.Load("Singletones/" + typeof(T).Name);
                    if (resource != null)
                    {
                        var obj = Instantiate(resource) as GameObject;
                        obj.name = "~" + typeof(T).Name;
                        _instance = obj.GetComponent<T>();
                    }
                    else
                    {
                        var singletoneGameObject = new GameObject("~" + typeof(T).Name);

                        _instance = singletoneGameObject.AddComponent<T>();
                    }
                }
            }
            return _instance;
        }
    }

    public static bool HasInstance
    {
        get { return _instance != null; }
    }

    /// <summary>
    /// When Instance created the object, _instance already equals this by the time Awake runs, so
    /// Awake takes the registering branch rather than destroying it.
    /// </summary>
    protected virtual void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            SingletonMonoBehaviours.Singhletons.Add(this);
            _instance = this as T;
            DontDestroyOnLoad(gameObject);
            OnAwake();
        }
    }

    protected void OnDestroy()
    {
        // Destroyed duplicates return here, so only the live instance sets the flag and releases
        // resources.
        if (_instance != this)
            return;
        IsDestroyed = true;
        OnReleaseResource();
    }

    protected virtual void OnAwake()
    {
    }

    protected virtual void OnReleaseResource()
    {
    }
}

public class SingletonMonoBehaviours
{
    public static List<MonoBehaviour> Singhletons = new List<MonoBehaviour>();

    public static void DestroyAll()
    {
        for (int i = 0; i < Singhletons.Count; i++)
        {
            var current = Singhletons[i];
            if (current != null)
            {
                GameObject.DestroyImmediate(current.gameObject);
            }
        }

        // The reset comes after the loop because each DestroyImmediate runs OnDestroy, which sets
        // the flag back to true.
        SinglethonDestoryhandler.IsDestroyed = false;

        Singhletons.Clear();
    }
}
