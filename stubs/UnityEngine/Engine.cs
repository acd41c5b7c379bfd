// Stand-in for the Unity player loop: not part of Unity's API but the host's side of it. It keeps the
// live objects, runs the behaviours' messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable,
// OnDestroy, OnApplicationPause, OnApplicationQuit), coroutines, Invoke, delayed Destroy and scene
// switches, one frame per Frame() call, with Time advancing by a fixed step. A program that plays the
// engine's part (example/, the tests) calls Boot, then Frame, then Quit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Drives the behaviours' messages from static lists. Objects join LiveObjects when made live,
    /// and Activate sends Awake and OnEnable once per component. Each Frame first applies pending
    /// scene loads, then sends Start and FixedUpdate with Update, runs due Invokes and coroutines,
    /// sends LateUpdate, resumes end-of-frame coroutines, destroys what is due, and at the end
    /// advances Time. A scene switch destroys every root object outside DontDestroyOnLoadScene
    /// before the new scene's registered content runs.
    /// </summary>
    public static class Engine
    {
        public const string DontDestroyOnLoadScene = "DontDestroyOnLoad";

        // Seconds of game time per frame.
        public static float FrameStep = 1f / 30f;

        // What each scene holds when it is loaded; a scene nobody registers loads empty.
        public static readonly Dictionary<string, Action> SceneContents = new Dictionary<string, Action>();

        internal static readonly List<GameObject> LiveObjects = new List<GameObject>();
        private static readonly HashSet<Component> Awoken = new HashSet<Component>();
        private static readonly HashSet<Component> Started = new HashSet<Component>();
        private static readonly HashSet<Component> Enabled = new HashSet<Component>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> Invokes = new List<InvokeEntry>();
        private static readonly List<KeyValuePair<Object, float>> DestroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly List<AsyncOperation> Operations = new List<AsyncOperation>();
        private static readonly Dictionary<string, MethodInfo> Messages = new Dictionary<string, MethodInfo>();
        private static string _pendingScene;
        private static bool _endOfFrame;
        private static string _persistentDataPath;

        internal static string ActiveScene = string.Empty;
        public static bool QuitRequested { get; internal set; }

        /// <summary>
        /// Unlike Unity's Application.persistentDataPath, which is read-only and fixed by the
        /// platform, this path can be set. By default it comes from the PERSISTENT_DATA_PATH
        /// variable, else a persistentData folder under the working directory. Each set creates the
        /// folder and reloads PlayerPrefs.
        /// </summary>
        public static string PersistentDataPath
        {
            get
            {
                if (_persistentDataPath == null)
                {
                    PersistentDataPath = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH")
                                         ?? Path.Combine(Directory.GetCurrentDirectory(), "persistentData");
                }
                return _persistentDataPath;
            }
            set
            {
                _persistentDataPath = Path.GetFullPath(value);
                Directory.CreateDirectory(_persistentDataPath);
                PlayerPrefs.Reload();
            }
        }

        /// <summary>
        /// Starts the player: the first scene becomes active, the [RuntimeInitializeOnLoadMethod] hooks of the
        /// given assemblies run before and after its content is made.
        /// </summary>
        public static void Boot(string firstScene, params Assembly[] assemblies)
        {
            QuitRequested = false;
            ActiveScene = firstScene;
            RunInitializeHooks(assemblies, true);
            SceneContents.TryGetValue(firstScene, out var content);
            content?.Invoke();
            RunInitializeHooks(assemblies, false);
        }

        private static void RunInitializeHooks(Assembly[] assemblies, bool beforeScene)
        {
            foreach (var type in assemblies.SelectMany(a => a.GetTypes()))
            {
                foreach (var method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var attribute = method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    // Every load type other than AfterSceneLoad runs in the one pass before the
                    // scene, in reflection order. Unity instead orders them by load type:
                    // SubsystemRegistration first and BeforeSceneLoad last.
                    if (attribute != null && (attribute.loadType != RuntimeInitializeLoadType.AfterSceneLoad) == beforeScene)
                    {
                        Call(() => method.Invoke(null, null));
                    }
                }
            }
        }

        /// <summary>Runs one frame.</summary>
        public static void Frame()
        {
            _endOfFrame = false;
            ProcessOperations();
            if (_pendingScene != null)
            {
                var scene = _pendingScene;
                _pendingScene = null;
                SwitchScene(scene);
            }

            foreach (var b in Behaviours().ToArray())
            {
                if (!Started.Contains(b) && b.isActiveAndEnabled && Awoken.Contains(b))
                {
                    Started.Add(b);
                    SendMessage(b, "Start");
                }
            }
            foreach (var b in Behaviours().Where(Started.Contains).ToArray())
            {
                if (b.isActiveAndEnabled)
                {
                    // FixedUpdate runs exactly once per frame, just before Update, whereas Unity
                    // runs it on its own fixed timestep, zero or several times a frame.
                    SendMessage(b, "FixedUpdate");
                    SendMessage(b, "Update");
                }
            }
            RunInvokes();
            ResumeCoroutines();
            foreach (var b in Behaviours().Where(Started.Contains).ToArray())
            {
                if (b.isActiveAndEnabled)
                {
                    SendMessage(b, "LateUpdate");
                }
            }
            _endOfFrame = true;
            ResumeCoroutines();
            ProcessDestroyQueue();

            // Time moves at the end of the frame, after every message: deltaTime is FrameStep
            // times timeScale. realtimeSinceStartup grows by the unscaled FrameStep, not by
            // wall-clock time as in Unity.
            Time.frameCount++;
            Time.renderedFrameCount++;
            Time.deltaTime = FrameStep * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += FrameStep;
        }

        /// <summary>Runs frames until the condition holds or the game quits; false when maxFrames ran out first.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (var i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return true;
                }
                if (QuitRequested)
                {
                    return false;
                }
                Frame();
            }
            return condition();
        }

        /// <summary>Quits as the player does: OnApplicationQuit, then every object is destroyed, then PlayerPrefs are written.</summary>
        public static void Quit()
        {
            foreach (var b in Behaviours().ToArray())
            {
                SendMessage(b, "OnApplicationQuit");
            }
            DestroyAll();
            PlayerPrefs.Save();
            QuitRequested = true;
        }

        /// <summary>The player sends the app to the background (true) or brings it back (false): OnApplicationPause.</summary>
        public static void Pause(bool paused)
        {
            foreach (var b in Behaviours().ToArray())
            {
                SendMessage(b, "OnApplicationPause", paused);
            }
        }

        /// <summary>Destroys every live object and clears the frame's queues (a new player).</summary>
        public static void DestroyAll()
        {
            foreach (var go in LiveObjects.Where(g => g.transform.parent == null).ToArray())
            {
                DestroyNow(go);
            }
            Coroutines.Clear();
            Invokes.Clear();
            DestroyQueue.Clear();
            Operations.Clear();
            _pendingScene = null;
        }

        private static IEnumerable<MonoBehaviour> Behaviours()
        {
            return LiveObjects.SelectMany(g => g.AliveComponents).OfType<MonoBehaviour>();
        }

        internal static void Call(Action action)
        {
            try
            {
                action();
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static MethodInfo FindMessage(Type type, string name)
        {
            var key = type.FullName + ":" + name;
            if (Messages.TryGetValue(key, out var found))
            {
                return found;
            }
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && !m.IsGenericMethod && m.GetParameters().Length <= 1);
                if (found != null)
                {
                    break;
                }
            }
            Messages[key] = found;
            return found;
        }

        private static void SendMessage(Component target, string name, bool argument = false)
        {
            var method = FindMessage(target.GetType(), name);
            if (method == null || target.Destroyed)
            {
                return;
            }
            Call(() =>
            {
                var result = method.Invoke(target, method.GetParameters().Length == 0 ? null : new object[] { argument });
                if (result is IEnumerator routine && target is MonoBehaviour mono)
                {
                    StartCoroutine(mono, routine);
                }
            });
        }

        #region Object lifecycle

        internal static void Register(GameObject go)
        {
            LiveObjects.Add(go);
        }

        internal static void OnComponentAdded(Component component)
        {
            if (component.gameObject.activeInHierarchy)
            {
                Activate(component);
            }
        }

        private static void Activate(Component component)
        {
            if (!(component is MonoBehaviour behaviour) || component.Destroyed)
            {
                return;
            }
            if (Awoken.Add(component))
            {
                SendMessage(component, "Awake");
            }
            if (behaviour.enabled && !component.Destroyed && component.gameObject.activeInHierarchy && Enabled.Add(component))
            {
                SendMessage(component, "OnEnable");
            }
        }

        private static void Deactivate(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                StopCoroutines(behaviour, c => true);
            }
            if (Enabled.Remove(component))
            {
                SendMessage(component, "OnDisable");
            }
        }

        internal static void OnActiveChanged(GameObject go, bool active)
        {
            foreach (var g in go.SelfAndDescendants(true).Where(g => g == go || g.ActiveSelf).ToArray())
            {
                if (g != go && !SubtreeActive(g, go))
                {
                    continue;
                }
                foreach (var component in g.AliveComponents.ToArray())
                {
                    if (active)
                    {
                        Activate(component);
                    }
                    else
                    {
                        Deactivate(component);
                    }
                }
            }
        }

        private static bool SubtreeActive(GameObject g, GameObject top)
        {
            for (var t = g.transform; t != null && t.gameObject != top; t = t.parent)
            {
                if (!t.gameObject.ActiveSelf)
                {
                    return false;
                }
            }
            return true;
        }

        internal static void OnEnabledChanged(Behaviour behaviour)
        {
            if (behaviour.gameObject == null || !behaviour.gameObject.Live || !behaviour.gameObject.activeInHierarchy)
            {
                return;
            }
            if (behaviour.enabled)
            {
                Activate(behaviour);
            }
            else if (Enabled.Remove(behaviour))
            {
                SendMessage(behaviour, "OnDisable");
            }
        }

        internal static void MakeLive(GameObject root)
        {
            var all = root.SelfAndDescendants(true).ToArray();
            foreach (var go in all)
            {
                go.Live = true;
                Register(go);
            }
            foreach (var go in all.Where(g => g.activeInHierarchy))
            {
                foreach (var component in go.AliveComponents.ToArray())
                {
                    Activate(component);
                }
            }
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        private static void ProcessDestroyQueue()
        {
            var due = DestroyQueue.Where(p => p.Value <= Time.time).ToArray();
            // Removed by time, not by equality: an object queued twice is destroyed by its first entry,
            // and a destroyed object equals nothing, so its second entry would never leave the queue.
            DestroyQueue.RemoveAll(p => p.Value <= Time.time);
            foreach (var pair in due)
            {
                DestroyNow(pair.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is GameObject go)
            {
                var all = go.SelfAndDescendants(true).ToArray();
                if (go.Live && go.activeInHierarchy)
                {
                    OnActiveChanged(go, false);
                }
                foreach (var g in all)
                {
                    foreach (var component in g.Components.ToArray())
                    {
                        DestroyComponent(component);
                    }
                    // Removed while still alive: a destroyed object equals every other destroyed one.
                    LiveObjects.Remove(g);
                    g.Destroyed = true;
                }
                go.transform.parent?.Children.RemoveAll(t => ReferenceEquals(t, go.transform));
            }
            else if (obj is Component component && !(obj is Transform))
            {
                Deactivate(component);
                DestroyComponent(component);
                component.gameObject.Components.RemoveAll(c => ReferenceEquals(c, component));
            }
            else
            {
                obj.Destroyed = true;
            }
        }

        private static void DestroyComponent(Component component)
        {
            if (component.Destroyed)
            {
                return;
            }
            if (Awoken.Remove(component))
            {
                SendMessage(component, "OnDestroy");
            }
            Started.Remove(component);
            Enabled.Remove(component);
            component.Destroyed = true;
            if (component is MonoBehaviour mono)
            {
                StopCoroutines(mono, c => true);
                CancelInvokes(mono, null);
            }
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            var active = LiveObjects.Where(g => !g.Destroyed && g.activeInHierarchy);
            if (type == typeof(GameObject))
            {
                return active.ToArray();
            }
            return active.SelectMany(g => g.AliveComponents).Where(type.IsInstanceOfType).ToArray();
        }

        #endregion

        #region Instantiate

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<object, object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<object, object>();
            var clone = CloneHierarchy(sourceGo, map);
            clone.name = sourceGo.name + "(Clone)";
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopyFields(from, pair.Value, map);
                }
            }
            var t = clone.transform;
            t.localPosition = sourceGo.transform.localPosition;
            t.localRotation = sourceGo.transform.localRotation;
            t.localScale = sourceGo.transform.localScale;
            if (parent != null)
            {
                t.SetParent(parent, worldPositionStays);
            }
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            // Parenting under a live object has already made it live.
            if (!clone.Live)
            {
                MakeLive(clone);
            }
            return (Object)map[original];
        }

        private static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, false)
            {
                tag = source.tag,
                layer = source.layer,
                ActiveSelf = source.ActiveSelf
            };
            go.SceneName = ActiveScene;
            map[source] = go;
            map[source.transform] = go.transform;
            var st = source.transform;
            var rt = (RectTransform)go.transform;
            CopyFields(st, rt, map);
            foreach (var component in source.AliveComponents)
            {
                if (component is Transform)
                {
                    continue;
                }
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(go);
                go.Components.Add(copy);
                map[component] = copy;
            }
            foreach (var child in st.Children)
            {
                var childCopy = CloneHierarchy(child.gameObject, map);
                childCopy.transform.SetParent(go.transform, false);
            }
            return go;
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsNotSerialized || typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        continue;
                    }
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField), false))
                    {
                        yield return field;
                    }
                }
            }
        }

        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (var field in SerializedFields(from.GetType()))
            {
                field.SetValue(to, CopyValue(field.GetValue(from), map, 0));
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
            {
                return value;
            }
            if (value is Object obj)
            {
                return map.TryGetValue(obj, out var mapped) ? mapped : obj;
            }
            var type = value.GetType();
            // Past eight levels of nesting, a value is shared with the original instead of copied,
            // whereas Unity's serializer copies to a depth of ten.
            if (depth > 8 || type.IsValueType)
            {
                return value;
            }
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                {
                    list.Add(CopyValue(item, map, depth + 1));
                }
                return list;
            }
            if (type.IsSerializable && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var copy = Activator.CreateInstance(type);
                foreach (var field in SerializedFields(type))
                {
                    field.SetValue(copy, CopyValue(field.GetValue(value), map, depth + 1));
                }
                return copy;
            }
            // A class value without [Serializable] or a parameterless constructor ends up here and
            // is shared by reference with the original. Unity's Instantiate does not carry such a
            // field over.
            return value;
        }

        #endregion

        #region Coroutines and Invoke

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(owner, routine);
            Coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var c in Coroutines.Where(c => c.Owner == (object)owner && match(c)).ToArray())
            {
                c.Done = true;
                Coroutines.Remove(c);
            }
        }

        private static void Step(Coroutine c)
        {
            while (!c.Done)
            {
                var top = c.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    moved = false;
                    c.Stack.Clear();
                }
                if (c.Done)
                {
                    return;
                }
                if (!moved)
                {
                    if (c.Stack.Count > 0)
                    {
                        c.Stack.Pop();
                    }
                    if (c.Stack.Count == 0)
                    {
                        c.Done = true;
                        Coroutines.Remove(c);
                        return;
                    }
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested)
                {
                    c.Stack.Push(nested);
                    continue;
                }
                c.Wait = current;
                c.WaitFrame = Time.frameCount;
                c.WaitEndOfFrame = _endOfFrame;
                if (current is WaitForSeconds seconds)
                {
                    c.ResumeAt = Time.time + seconds.Seconds;
                }
                else if (current is WaitForSecondsRealtime realtime)
                {
                    c.ResumeAt = Time.realtimeSinceStartup + realtime.waitTime;
                }
                return;
            }
        }

        private static bool Ready(Coroutine c)
        {
            switch (c.Wait)
            {
                case WaitForEndOfFrame _:
                    return _endOfFrame && (c.WaitFrame < Time.frameCount || !c.WaitEndOfFrame);
                case WaitForSeconds _:
                    return !_endOfFrame && c.WaitFrame < Time.frameCount && Time.time >= c.ResumeAt;
                case WaitForSecondsRealtime _:
                    return !_endOfFrame && c.WaitFrame < Time.frameCount && Time.realtimeSinceStartup >= c.ResumeAt;
                case Coroutine other:
                    return !_endOfFrame && other.Done;
                case AsyncOperation operation:
                    return !_endOfFrame && operation.isDone;
                default:
                    return !_endOfFrame && c.WaitFrame < Time.frameCount;
            }
        }

        private static void ResumeCoroutines()
        {
            foreach (var c in Coroutines.ToArray())
            {
                if (c.Done)
                {
                    continue;
                }
                if (c.Owner == null || !c.Owner.gameObject.activeInHierarchy)
                {
                    c.Done = true;
                    Coroutines.Remove(c);
                    continue;
                }
                if (Ready(c))
                {
                    Step(c);
                }
            }
        }

        private class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due;
            public float Repeat;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            Invokes.Add(new InvokeEntry { Owner = owner, Method = method, Due = Time.time + time, Repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            Invokes.RemoveAll(i => i.Owner == (object)owner && (method == null || i.Method == method));
        }

        private static void RunInvokes()
        {
            foreach (var entry in Invokes.Where(i => i.Due <= Time.time).ToArray())
            {
                if (entry.Owner == null)
                {
                    Invokes.Remove(entry);
                    continue;
                }
                if (entry.Repeat > 0f)
                {
                    entry.Due += entry.Repeat;
                }
                else
                {
                    Invokes.Remove(entry);
                }
                var method = FindMessage(entry.Owner.GetType(), entry.Method);
                if (method == null)
                {
                    Debug.LogError("Trying to Invoke method: " + entry.Owner.GetType().Name + "." + entry.Method + " couldn't be called.");
                    continue;
                }
                Call(() => method.Invoke(entry.Owner, null));
            }
        }

        #endregion

        #region Scenes and operations

        internal static void LoadScene(string name)
        {
            _pendingScene = name;
        }

        internal static AsyncOperation LoadSceneAsync(string name)
        {
            var operation = new AsyncOperation { SceneName = name };
            Operations.Add(operation);
            return operation;
        }

        internal static AsyncOperation CompletedNextFrame()
        {
            var operation = new AsyncOperation();
            Operations.Add(operation);
            return operation;
        }

        /// <summary>
        /// An async load takes a fixed two frames here: the first Frame sets progress to 0.9, and
        /// the next switches the scene and finishes the operation if allowSceneActivation is set.
        /// In Unity a load lasts as long as loading takes.
        /// </summary>
        private static void ProcessOperations()
        {
            foreach (var operation in Operations.ToArray())
            {
                if (operation.SceneName == null)
                {
                    operation.Finish();
                    Operations.Remove(operation);
                }
                else if (operation.progress < 0.9f)
                {
                    operation.progress = 0.9f;
                }
                else if (operation.allowSceneActivation)
                {
                    Operations.Remove(operation);
                    SwitchScene(operation.SceneName);
                    operation.Finish();
                }
            }
        }

        private static void SwitchScene(string name)
        {
            foreach (var go in LiveObjects.Where(g => g.transform.parent == null && g.SceneName != DontDestroyOnLoadScene).ToArray())
            {
                DestroyNow(go);
            }
            var previous = new Scene(ActiveScene);
            ActiveScene = name;
            SceneContents.TryGetValue(name, out var content);
            if (content != null)
            {
                Call(content);
            }
            Call(() => SceneManager.RaiseActiveSceneChanged(previous, new Scene(name)));
        }

        #endregion
    }
}
