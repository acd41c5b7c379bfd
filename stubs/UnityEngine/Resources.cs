// Stand-in for Unity's Resources folder and scene manager. Resources.Load reads the game's
// src/Resources copied beside the binaries: .json/.txt/.bytes files load as TextAssets, .png files as
// Texture2Ds; art that is not shipped (sprites, textures, clips, materials, atlases) loads as a blank
// placeholder; a prefab that is not shipped loads as a blank placeholder GameObject carrying the
// component named by the path's last segment (where such a type exists), its serialized engine
// references filled with blank placeholders and its serialized arrays and lists empty, as Unity's
// deserializer leaves them.
// A view that is shipped (path.prefab, see Prefabs.cs) loads as the hierarchy it describes.
// Scenes are not written: a scene holds what Engine.SceneContents makes for it, else nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        public TextAsset() : this(string.Empty)
        {
        }

        public TextAsset(string text)
        {
            _bytes = Encoding.UTF8.GetBytes(text);
        }

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(_bytes); }
        }

        public byte[] bytes
        {
            get { return _bytes; }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public class AssetBundle : Object
    {
        /// <summary>
        /// The empty body unloads nothing, since no bundle exists here; Unity unloads every loaded
        /// bundle, and with true also the objects loaded from them.
        /// </summary>
        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
        }
    }

    public static class Resources
    {
        private static readonly string[] TextExtensions = { ".json", ".txt", ".bytes", ".csv", ".xml" };
        private static readonly Dictionary<string, Object> Cache = new Dictionary<string, Object>();
        private static Dictionary<string, Type> _componentTypes;

        public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            var key = systemTypeInstance.FullName + ":" + path;
            if (Cache.TryGetValue(key, out var cached))
            {
                return cached;
            }
            var asset = LoadAsset(path, systemTypeInstance);
            if (asset != null)
            {
                asset.name = AssetName(path);
                Cache[key] = asset;
            }
            return asset;
        }

        private static Object LoadAsset(string path, Type type)
        {
            var prefab = Path.Combine(Root, path + ".prefab");
            if (File.Exists(prefab) && (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
            {
                var go = Prefabs.Build(File.ReadAllText(prefab), Path.GetFileName(path));
                return type == typeof(Object) || type == typeof(GameObject) ? go : (Object)go.GetComponent(type);
            }
            var file = TextExtensions.Select(e => Path.Combine(Root, path + e)).FirstOrDefault(File.Exists);
            if (file != null)
            {
                if (!type.IsAssignableFrom(typeof(TextAsset)))
                {
                    return null;
                }
                return new TextAsset(File.ReadAllBytes(file));
            }
            var image = Path.Combine(Root, path + ".png");
            if (File.Exists(image) && type.IsAssignableFrom(typeof(Texture2D)))
            {
                var texture = new Texture2D();
                texture.LoadImage(File.ReadAllBytes(image));
                return texture;
            }
            if (type == typeof(TextAsset))
            {
                return null;
            }
            // From here on, a path with nothing shipped still yields an object: a placeholder
            // GameObject, a placeholder component or a blank asset. Unity's Resources.Load returns
            // null for a path that holds no asset.
            if (type == typeof(Object) || type == typeof(GameObject))
            {
                return Placeholders.Prefab(AssetName(path), ComponentType(path));
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                return Placeholders.Prefab(AssetName(path), type).GetComponent(type);
            }
            return Placeholders.Asset(type);
        }

        // An asset is named by its path's last segment.
        private static string AssetName(string path)
        {
            return Path.GetFileName(path.TrimEnd('/'));
        }

        internal static Type ComponentType(string path)
        {
            if (_componentTypes == null)
            {
                _componentTypes = new Dictionary<string, Type>();
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a == typeof(Object).Assembly))
                {
                    Type[] types;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = e.Types.Where(t => t != null).ToArray();
                    }
                    foreach (var t in types.Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition))
                    {
                        if (!_componentTypes.ContainsKey(t.Name))
                        {
                            _componentTypes[t.Name] = t;
                        }
                        _componentTypes[t.FullName] = t;
                    }
                }
            }
            _componentTypes.TryGetValue(AssetName(path), out var type);
            return type;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return LoadAll(path, typeof(T)).Cast<T>().ToArray();
        }

        // No atlas or folder of art is shipped: a folder holds no assets of the asked type.
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var folder = Path.Combine(Root, path);
            if (!Directory.Exists(folder) || !systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                return new Object[0];
            }
            // Only the folder's text files are returned. A .png or .prefab shipped in the same
            // folder is left out even when the asked type would take it, whereas Unity's LoadAll
            // returns every asset of that type in the folder.
            return Directory.GetFiles(folder)
                .Where(f => TextExtensions.Contains(Path.GetExtension(f)))
                .Select(f => Load(Path.Combine(path, Path.GetFileNameWithoutExtension(f)), typeof(TextAsset)))
                .ToArray();
        }

        /// <summary>
        /// Nothing is freed: the cache keeps every asset loaded so far. Unity's call unloads assets
        /// that are no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            return Engine.CompletedNextFrame();
        }
    }

    internal static class Placeholders
    {
        // Blank art: an object of the asked type with nothing in it.
        internal static Object Asset(Type type)
        {
            if (type.IsAbstract || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
            {
                return null;
            }
            return (Object)Activator.CreateInstance(type, true);
        }

        internal static GameObject Prefab(string name, Type componentType)
        {
            var go = new GameObject(name, false);
            if (componentType != null)
            {
                // A prefab made in the editor carries the components its [RequireComponent] names.
                foreach (var required in componentType.GetCustomAttributes<RequireComponent>(true)
                    .SelectMany(r => new[] { r.m_Type0, r.m_Type1 })
                    .Where(t => t != null && !t.IsAbstract && !t.IsInterface && typeof(Component).IsAssignableFrom(t)))
                {
                    if (go.GetComponent(required) == null)
                    {
                        Fill(go.AddComponent(required), 0);
                    }
                }
                Fill(go.AddComponent(componentType), 0);
            }
            return go;
        }

        // Gives a component's serialized fields what Unity's deserializer gives a blank prefab.
        internal static void Fill(object target, int depth)
        {
            var owner = (target as Component)?.gameObject;
            // A button or toggle made in the editor draws with an Image beside it.
            if (target is UnityEngine.UI.Selectable selectable && selectable.targetGraphic == null)
            {
                selectable.targetGraphic = owner.AddComponent<UnityEngine.UI.Image>();
            }
            foreach (var field in Engine.SerializedFields(target.GetType()))
            {
                if (field.DeclaringType.Assembly == typeof(Object).Assembly)
                {
                    continue;
                }
                var current = field.GetValue(target);
                var value = Blank(field.FieldType, field.Name, owner, depth, current);
                if (!ReferenceEquals(value, current))
                {
                    field.SetValue(target, value);
                }
            }
        }

        private static object Blank(Type type, string name, GameObject owner, int depth, object current)
        {
            if (type == typeof(string))
            {
                return current ?? string.Empty;
            }
            if (type.IsArray)
            {
                return current ?? Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return current ?? Activator.CreateInstance(type);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (current is Object o && o != null)
                {
                    return current;
                }
                if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
                {
                    if (owner == null || depth > 3 || type.IsAbstract && type != typeof(Component))
                    {
                        return null;
                    }
                    var child = new GameObject(name, false);
                    child.transform.SetParent(owner.transform, false);
                    if (type == typeof(GameObject))
                    {
                        return child;
                    }
                    if (typeof(Transform).IsAssignableFrom(type) || type == typeof(Component))
                    {
                        return child.transform;
                    }
                    var component = child.AddComponent(type);
                    Fill(component, depth + 1);
                    return component;
                }
                return Asset(type);
            }
            if (!type.IsValueType && type.IsSerializable && !type.IsAbstract && depth <= 3
                && !typeof(IEnumerable).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var value = current ?? Activator.CreateInstance(type);
                Fill(value, depth + 1);
                return value;
            }
            return current;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly string _name;

        internal Scene(string name)
        {
            _name = name;
        }

        public string name
        {
            get { return _name ?? string.Empty; }
        }
    }

    public static class SceneManager
    {
        public static event UnityEngine.Events.UnityAction<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene()
        {
            return new Scene(Engine.ActiveScene);
        }

        // Unity loads the scene at the start of the next frame.
        public static void LoadScene(string sceneName)
        {
            Engine.LoadScene(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Engine.LoadSceneAsync(sceneName);
        }

        internal static void RaiseActiveSceneChanged(Scene previous, Scene next)
        {
            activeSceneChanged?.Invoke(previous, next);
        }
    }
}
