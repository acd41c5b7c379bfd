/*
 * Serialized progress of one craft recipe. The recipe is stored as the hash of its id and
 * translated back through Definitions.CraftRecipesHashMap. The required level is looked up lazily
 * and cached per instance.
 */
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.src.Items;
using MessagePack;
using SharedLogic.Extensions;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
	[MessagePackObject()]
	public sealed class RecipeState
	{
		[Key(0)] public int RecipeHash;
		[Key(1)] public bool IsOpened;
		[Key(2)] public bool IsWatched;

		[IgnoreMember]
		public string RecipeId {
			get {
				// Hash 0 stands for no recipe, and setting the id to null stores 0.
				if (RecipeHash == 0)
					return null;

				return global::ConcreteSharedLogic.src.Items.Definitions.CraftRecipesHashMap[RecipeHash];
			}
			set {
				RecipeHash = value == null ? 0 : value.ComputeHash();
			}
		}

		[IgnoreMember]
		public int LvlToOpen {
			get
			{
				// On first access, searches all craft recipes for one whose ProductId equals
				// RecipeId and caches it; First throws if none matches. The recipe list is static
				// and loaded once for the class.
				if(_reciepe == null)
					_reciepe = _reciepes.First(c => c.ProductId == RecipeId);

				return _reciepe.RequiredLevel;
			}
		}
		private static List<ConcreteSharedLogic.src.Items.CraftRecipe> _reciepes = global::ConcreteSharedLogic.src.Items.Definitions.GetAll<ConcreteSharedLogic.src.Items.CraftRecipe>();
		private ConcreteSharedLogic.src.Items.CraftRecipe _reciepe;
	}
}
