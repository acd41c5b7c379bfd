/*
 * Localizable island definition from the ISLAND page with resources, entry requirements, scene and
 * region data, plus helpers for copying it and loading its illustration sprite.
 */
using System.Collections.Generic;
using ConcreteSharedLogic.src.Items;
using ExportLib;
using SharedLogic.ConcreteSharedLogic.src.Items;
using UnityEngine;
using Utils;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("ISLAND")]
    public class Island : Localizable  {

        public string[] Resources;

        public Dictionary<string, int> Requirements;

        /// <summary>
        /// 0 - low, 1 - normal, 2 - hard
        /// </summary>
        public int Difficult;

        public string SceneName;
        public string Region;
        public bool Enabled;
        public string IslandImage;
        public StartTripUI.IslandType IslandType;


        /// <summary>
        /// Shallow copy: the Resources array and Requirements dictionary are shared with the
        /// original, so changing their contents affects both.
        /// </summary>
        public Island Copy()
        {
            return MemberwiseClone() as Island;
        }

        public Sprite LoadIslandSprite()
        {
            return LoadIslandSprite(IslandImage);
        }

        public static Sprite LoadIslandSprite(string spriteName)
        {
            // Loads from the ILLUSTRATIONS folder of Unity Resources; a missing name yields null.
            return UnityEngine.Resources.Load<Sprite>($"ILLUSTRATIONS/{spriteName}");
        }

    } 
}
