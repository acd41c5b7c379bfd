// Part of the Resources stand-in: a view shipped in src/Resources as path.prefab, a JSON description
// of the hierarchy Unity would deserialize: { "name", "active", "tag", "components": { "Type": { "field":
// value } }, "children": [ … ] }. A field that holds an engine object takes the path of an object in
// the prefab ("" is the root, "A/B" a descendant) and gets that GameObject, its transform or its
// component of the field's type (added when missing); a field that holds an asset (a TextAsset, …)
// takes its Resources path; a list takes an array; a serializable class an object. Fields the file
// doesn't name are filled as a blank placeholder's are. A Button's persistent OnClick calls are named as
// Unity serializes them: "m_OnClick": { "m_PersistentCalls": { "m_Calls": [ { "m_Target": path of a
// GameObject, "m_MethodName", "m_Mode" (1 = Void, 6 = Bool), "m_Arguments": { "m_BoolArgument" } } ] } }.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class Prefabs
    {
        internal static GameObject Build(string json, string name)
        {
            var description = JObject.Parse(json);
            var created = new List<KeyValuePair<Component, JObject>>();
            var root = Create(description, name, null, created);
            foreach (var pair in created)
            {
                foreach (var field in pair.Value.Properties())
                {
                    var info = Engine.SerializedFields(pair.Key.GetType()).First(f => f.Name == field.Name);
                    info.SetValue(pair.Key, Value(field.Value, info.FieldType, root));
                }
            }
            foreach (var pair in created)
            {
                Placeholders.Fill(pair.Key, 0);
            }
            return root;
        }

        private static GameObject Create(JObject description, string name, Transform parent, List<KeyValuePair<Component, JObject>> created)
        {
            var go = new GameObject((string)description["name"] ?? name, false);
            go.ActiveSelf = (bool?)description["active"] ?? true;
            go.tag = (string)description["tag"] ?? go.tag;
            go.transform.SetParent(parent, false);
            foreach (var component in (description["components"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
            {
                var type = Resources.ComponentType(component.Name) ?? throw new ArgumentException("No component type " + component.Name);
                created.Add(new KeyValuePair<Component, JObject>(go.GetComponent(type) ?? go.AddComponent(type), (JObject)component.Value));
            }
            foreach (JObject child in (description["children"] as JArray) ?? new JArray())
            {
                Create(child, "GameObject", go.transform, created);
            }
            return go;
        }

        private static object Value(JToken value, Type type, GameObject root)
        {
            if (value.Type == JTokenType.Null)
            {
                return null;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                var path = (string)value;
                if (type != typeof(GameObject) && type != typeof(Object) && !typeof(Component).IsAssignableFrom(type))
                {
                    return Resources.Load(path, type);
                }
                var target = path.Length == 0 ? root.transform : root.transform.Find(path) ?? throw new ArgumentException("No object " + path);
                if (type == typeof(GameObject) || type == typeof(Object))
                {
                    return target.gameObject;
                }
                return target.gameObject.GetComponent(type) ?? target.gameObject.AddComponent(type);
            }
            var element = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            if (element != null)
            {
                var items = value.Select(v => Value(v, element, root)).ToArray();
                if (type.IsArray)
                {
                    var array = Array.CreateInstance(element, items.Length);
                    items.CopyTo(array, 0);
                    return array;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in items)
                {
                    list.Add(item);
                }
                return list;
            }
            if (value is JObject fields && !type.IsPrimitive && type != typeof(string))
            {
                var instance = Activator.CreateInstance(type, true);
                foreach (var field in fields.Properties())
                {
                    var info = Engine.SerializedFields(type).First(f => f.Name == field.Name);
                    info.SetValue(instance, Value(field.Value, info.FieldType, root));
                }
                return instance;
            }
            return value.ToObject(type);
        }
    }
}
