/*
 * Reads exported definitions from a JSON text asset and keeps them in static maps for lookup by
 * id, by id hash and by runtime type. CalcMaps turns each collection's raw objects into instances
 * of the type it names. It then files GameItems, CraftRecipes and island-spawnable definitions in
 * their own maps. UpdateCalcMaps rebuilds every map from new text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ConcreteSharedLogic;
using ConcreteSharedLogic.src.Items;
using ExportLib.Exporters;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.Extensions;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace ConcreteSharedLogic.src.Items
{
    /// <summary>
    /// The static constructor loads the asset, so the first touch of any member needs Def/Export to
    /// exist in Resources.
    /// </summary>
    public static class Definitions
    {
        public const string RESOURCES_DEF_PATH = "Def";
        
        private static Dictionary<string, GameItem> _gameItemsDictionary = new Dictionary<string, GameItem>();
        /// <summary>
        /// Groups every loaded definition under its exact runtime type, not under its base types.
        /// </summary>
        public static Dictionary<Type, List<object>> AllDefinitionsByType = new Dictionary<Type, List<object>>();
        private static Dictionary<string, IIslandSpawnable> _inIslandSpawnable = new Dictionary<string, IIslandSpawnable>();
    
        /// <summary>
        /// Maps ComputeHash of an item id back to the id, so an integer id can resolve to a
        /// definition.
        /// </summary>
        public static Dictionary<int, string> ItemsHashMap;
        public static Dictionary<int, string> CraftRecipesHashMap;

        static Definitions()
        {
            var rawString = (Resources.Load(RESOURCES_DEF_PATH + "/Export") as TextAsset).text;

            CalcMaps(rawString);
        }

        public static void UpdateCalcMaps(string rawString)
        {
            Debug.Log(rawString);
            CalcMaps(rawString);
        }

        private static void CalcMaps(string rawData)
        {
            // Fresh dictionaries are made instead of clearing the old ones, so a reload never
            // mixes old and new entries.
            ItemsHashMap = new Dictionary<int, string>();
            CraftRecipesHashMap = new Dictionary<int, string>();
            _gameItemsDictionary = new Dictionary<string, GameItem>();
            _inIslandSpawnable = new Dictionary<string, IIslandSpawnable>();
            AllDefinitionsByType = new Dictionary<Type, List<object>>();

            var collections = JsonConvert.DeserializeObject<DefCollection[]>(rawData);
         
             foreach (var definitionCollection in collections)
             {
                 // Passing true makes an unknown type name throw instead of returning null, which
                 // aborts the whole load.
                 var type = Type.GetType(definitionCollection.TypeName, true);

                 var isInIslandSpawnable = type!.GetInterfaces().Contains(typeof(IIslandSpawnable));
                 
                 // Includes GameItem itself as well as its subclasses, because IsSubclassOf is
                 // false for the type itself.
                 var isSubclassOf = type.IsSubclassOf(typeof(GameItem)) || type == typeof(GameItem);
                 var isSubclassOfCraftRecipe = type.IsSubclassOf(typeof(CraftRecipe)) || type == typeof(CraftRecipe);

                 var items = new List<object>();
                 foreach (var jobject in definitionCollection.Data)
                 {
                     items.Add(JsonConvert.DeserializeObject(jobject.ToString(),type));
                 }

                 if (isSubclassOf)
                 {
                     foreach (var i in items)
                     {
                         var c = i as GameItem;
                         // Dictionary.Add throws on a repeated Id, so item ids must be unique
                         // across all GameItem collections.
                         _gameItemsDictionary.Add(c!.Id ,c);
                         ItemsHashMap.Add(c.Id.ComputeHash(), c.Id);
                     }
                     
                 }

                 if (isSubclassOfCraftRecipe)
                 {
                     foreach (var i in items)
                     {
                         var c = i as CraftRecipe;
                         // Keyed by the product id hash, so two recipes for the same product throw
                         // on Add.
                         CraftRecipesHashMap.Add(c.ProductId.ComputeHash(), c.ProductId);
                     }
                 }
                 
                 if (!AllDefinitionsByType.ContainsKey(type))
                 {
                     AllDefinitionsByType.Add(type, new List<object>());
                 }

                 foreach (var o in items)
                 {
                     AllDefinitionsByType[type].Add(o);

                     if (isInIslandSpawnable)
                     {
                         var spawnable = (IIslandSpawnable) o;
                         _inIslandSpawnable.Add(spawnable.GetId() ,spawnable);
                     }
                 }
             }
        }

        public static string[] GetAllGameitemsNames()
        {
            return _gameItemsDictionary.Keys.ToArray();
        }
    
        /// <summary>
        /// Throws when the id is unknown. When the item exists but is not a T, the as-cast yields
        /// null instead.
        /// </summary>
        public static T Get<T>(string id) where T : GameItem
        {
            if (!_gameItemsDictionary.ContainsKey(id))
            {
                throw new Exception("item not found " + id);
            }

            return _gameItemsDictionary[id] as T;
        }

        /// <summary>
        /// Resolves through ItemsHashMap, so ComputeHash of an item id finds the same item as the
        /// string overload.
        /// </summary>
        public static T Get<T>(int id) where T : GameItem
        {
            if (!ItemsHashMap.ContainsKey(id))
            {
                throw new Exception("item not found " + id);
            }

            return _gameItemsDictionary[ItemsHashMap[id]] as T;
        }

        public static IIslandSpawnable GetIIslandSpawnable(string id)
        {
            if (!_inIslandSpawnable.ContainsKey(id))
            {
                throw new Exception("iisalndspawnable not found " + id);
            }

            return _inIslandSpawnable[id];
        }

        /// <summary>
        /// A null id returns null before ContainsKey, which would throw ArgumentNullException for a
        /// null key.
        /// </summary>
        public static T TryGet<T>(string id) where T : GameItem
        {
            if (id == null)
            {
                return null;
            }
            
            if (!_gameItemsDictionary.ContainsKey(id))
            {
                return null;
            }

            return _gameItemsDictionary[id] as T;
        }

        /// <summary>
        /// Matches the exact type key only, so subclass collections are left out. A type that was
        /// never loaded throws KeyNotFoundException.
        /// </summary>
        public static List<T> GetAll<T>()
        {
            return AllDefinitionsByType[typeof(T)].Cast<T>().ToList();
        }
        
        /// <summary>
        /// Returns a MemberwiseClone, which is a shallow copy: reference fields stay shared with
        /// the registry entry.
        /// </summary>
        public static T GetClone<T>(string id) where T : GameItem
        {
            if (!_gameItemsDictionary.ContainsKey(id))
            {
                throw new Exception("item not found " + id);
            }

            return _gameItemsDictionary[id].Clone() as T;
        }

        public static T TryGetClone<T>(string id) where T : GameItem
        {
            if (!_gameItemsDictionary.ContainsKey(id))
            {
                return null;
            }

            return _gameItemsDictionary[id].Clone() as T;
        }
        
        /// <summary>
        /// Scans the exact-type list in load order and returns the first match. Returns null when
        /// nothing matches or the type was never loaded.
        /// </summary>
        public static T Get<T>(Func<T,bool> selector) where T : class
        {
            if (!AllDefinitionsByType.ContainsKey(typeof(T)))
            {
                return null;
            }
            
            for (int i = 0; i < AllDefinitionsByType[typeof(T)].Count; i++)
            {
                var v = AllDefinitionsByType[typeof(T)][i];
                if (selector(v as T))
                {
                    return v as T;
                }
            }

            return null;
        }

        /// <summary>
        /// Adds a name key and then a description key for each definition of every strict
        /// Localizable subclass.
        /// </summary>
        public static List<string> GetAllLocalizeKeys()
        {
            List<string> output = new List<string>();
            foreach (var list in AllDefinitionsByType)
            {
                if (list.Key.IsSubclassOf(typeof(Localizable)))
                {
                    foreach (var def in list.Value)
                    {
                        var d = def as Localizable;
                       output.Add(d.GetNameKey());
                       output.Add(d.GetDescriptionKey());
                    }
                }
            }

            return output;
        }
    }
}
