/*
 * Extension methods on IPropertyContainer that read a string property and turn it into a
 * collection, a sprite or an audio clip. For collections, a value with no comma is one item, while
 * a value with a comma is parsed as a JSON array. Sprites come from a static cache, filled from
 * two Resources atlases on first use and matched by name ignoring case. The cache is shared by
 * every caller of this class and never cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using GALMEZA;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.U2D;
using Utils;
using INT = System.Int32;
using UIN = System.UInt32;
using FLT = System.Single;
using BLN = System.Boolean;

public static class PropertyExtensions
{
    static List<Sprite> _sprites = new List<Sprite>(150);
    private static SpriteAtlas _cachedItemsAtlas;
    private static Int32 _spriteCount;
    
    public static void GetProperty<T>(this IPropertyContainer obj, String id, out ICollection<T> result)
    {
        result = new List<T>();
        var str = obj.GetProperty<String>(id);
        if (string.IsNullOrEmpty(str))
        {
            return;
        }

        // A value without a comma, such as "5", is read again as a single T. A value with one,
        // such as "[1,2]", is parsed by Json.NET into a List<T> that replaces the empty result.
        if (!str.Contains(","))
        {
            if (obj.ContainsProperty(id))
            {
                result.Add(obj.GetProperty<T>(id));
            }

            return;
        }

        var wrap = JsonConvert.DeserializeObject<List<T>>(str);
        result = wrap;
    }
    public static void GetProperty(this IPropertyContainer obj, String id, out Sprite result)
    {
        var spriteName = obj.GetProperty<String>(id);
        // The cache is filled only while it is empty, so if both atlases fail to load, the loads
        // are retried on the next call.
        if (_sprites.IsNullOrEmpty())
        {
            CacheSprites(Resources.Load<SpriteAtlas>("Textures/GameItems"));
            CacheSprites(Resources.Load<SpriteAtlas>("Textures/atlas2"));
        }
        // Returns null when no cached name, after RemoveBracketsInText, equals the property value
        // ignoring case.
        result = _sprites.Find(s => s.name.RemoveBracketsInText().Equals(spriteName, StringComparison.InvariantCultureIgnoreCase));
    }

    private static void CacheSprites(SpriteAtlas atlas)
    {
        if (atlas == null)
            return;

        // The loop stops at the returned count or at the first empty slot, so at most 150 sprites
        // are taken from each atlas.
        const Int32 tempSpriteCapacity = 150;
        var tempCachedSprites = new Sprite[tempSpriteCapacity];
        var spritesCounter = atlas.GetSprites(tempCachedSprites);

        for (var i = 0; i < spritesCounter; i++)
        {
            if (tempCachedSprites[i] == null)
                break;

            _sprites.Add(tempCachedSprites[i]);
        }
    }

    public static void GetProperty(this IPropertyContainer obj, String id, out AudioClip clip)
    {
        clip = null;
        // Only a NullReferenceException is caught; it is logged with the id and leaves clip null.
        // A missing resource just makes Resources.Load return null, with no warning.
        try
        {
            var soundName = obj.GetProperty<String>(id);
            clip = Resources.Load<AudioClip>(soundName);
        }
        catch (NullReferenceException e)
        {
            Debug.LogWarning($"Unable to load sound clip from id:{id}");
        }
    }
    
    /// <summary>
    /// Same parsing as the ICollection overload, except that a single value is added without
    /// checking ContainsProperty.
    /// </summary>
    public static void GetProperty<T>(this IPropertyContainer obj, String id, out List<T> result)
    {
        result = new List<T>();
        var str = obj.GetProperty<String>(id);

        if (!string.IsNullOrEmpty(str))
        {
            if (!str.Contains(","))
            {
                result.Add(obj.GetProperty<T>(id));
            }

            else
            {
                var wrap = JsonConvert.DeserializeObject<List<T>>(str);
                result = wrap;
            }
        }
    }
}
