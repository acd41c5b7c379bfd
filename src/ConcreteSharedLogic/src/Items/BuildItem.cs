/*
 * Describes a buildable thing by type, level and resource amounts, and finds its icon in the
 * shared game-item sprite cache.
 */
using System.Collections.Generic;
using ConcreteSharedLogic.src.Items;
using ExportLib;
using UnityEngine;

namespace ConcreteSharedLogic.src.Items
{
	[GooglePageRef("BUILDITEMS")]
	public class BuildItem : Localizable
	{
		public BuildType BuildType;
		public int Level;

		public Dictionary<string, int> Resources;

		public Sprite LoadIcon()
		{
			// The icon name joins type, level and "_icon", so level 2 gives a name ending in
			// "_2_icon".
			return GameItem.LoadIcon(BuildType + "_" + Level.ToString() + "_icon");
		}
	}
}
