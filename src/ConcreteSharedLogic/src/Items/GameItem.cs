/*
 * Base item definition with rarity and stack size, plus lazily built static sprite caches loaded
 * from Resources folders. The instance LoadIcon and the static LoadIcon(string) share one cache,
 * which is filled by whichever runs first. Both look names up there, logging an error and
 * returning null on a miss. RarityComparer orders items by the Rarity enum's underlying values.
 */
using ConcreteSharedLogic.src.Modules;
using System.Collections.Generic;
using System.Linq;
using ExportLib;
using SharedLogic.ConcreteSharedLogic.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using UnityEngine;

namespace ConcreteSharedLogic.src.Items
{
    public class GameItem : Localizable
    {
        public RarityType Rarity;
        public int StackSize;
        
        /// <summary>
        /// Maps sprite name to sprite. Dictionary.Add throws if two loaded sprites share a name.
        /// </summary>
        protected static Dictionary<string, Sprite> _sprites;
        private static Dictionary<string, Sprite> _shopSprites;

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so reference-typed fields stay shared with the
        /// original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
        
        public virtual Sprite LoadIcon()
        {
            if (_sprites == null)
            {
                _sprites = new Dictionary<string, Sprite>();
                foreach (var item in Resources.LoadAll<Sprite>("Atlasses/GameItems/"))
                {
                    _sprites.Add(item.name, item);
                }
            }

            // An item with Id "axe" looks for a sprite named "axe_icon".
            var targetId = Id + "_icon";
            if (_sprites.ContainsKey(targetId))
                return _sprites[targetId];
            else
            {
                Debug.LogError("sprite with name " + targetId + " is null");
                return null;
            }
        }

        /// <summary>
        /// Only uncommon, rare and mythical get a frame; any other rarity returns null.
        /// </summary>
        public Sprite LoadRarityIcon()
        {
            switch (Rarity)
            {
                case RarityType.uncommon:
                    return LoadIcon("slot-frame-green");
                case RarityType.rare:
                    return LoadIcon("slot-frame-blue");
                case RarityType.mythical:
                    return LoadIcon("slot-frame-purple");
                default:
                    return null;
            }
        }
        
        /// <summary>
        /// Separate cache for the ShopIcons folder, filled on the first call.
        /// </summary>
        public static Sprite LoadShopSprite(string name)
        {
            if (_shopSprites == null)
            {
                _shopSprites = new Dictionary<string, Sprite>();
                foreach (var item in Resources.LoadAll<Sprite>("Atlasses/ShopIcons"))
                {
                    _shopSprites.Add(item.name, item);
                }
            }

            if (_shopSprites.ContainsKey(name))
                return _shopSprites[name];
            else
            {
                Debug.LogError("sprite with name " + name + " is null");
                return null;
            }
        }
        
        /// <summary>
        /// Static overload used for rarity frames and BuildItem icons. It takes the full sprite
        /// name, with no suffix added.
        /// </summary>
        public static Sprite LoadIcon(string name)
        {
            if (_sprites == null)
            {
                _sprites = new Dictionary<string, Sprite>();
                foreach (var item in Resources.LoadAll("Atlasses/GameItems/", typeof(Sprite)).Cast<Sprite>())
                {
                    _sprites.Add(item.name, item);
                }
            }

            if (_sprites.ContainsKey(name))
                return _sprites[name];
            else
            {
                Debug.LogError("sprite with name " + name + " is null");
                return null;
            }
        }
        
        /// <summary>
        /// Returns 1, -1 or 0 by rarity, multiplied by sortOrder. With sortOrder -1, an X of higher
        /// Rarity gives -1, which puts higher rarities first.
        /// </summary>
        public static int RarityComparer(GameItem itemX, GameItem itemY, int sortOrder=1)
        {
            var result = 0;
            if (itemX.Rarity > itemY.Rarity)
                result = 1;
            else if (itemX.Rarity < itemY.Rarity)
                result = -1;

            return result * sortOrder; 
        }
    }
}
