using ExportLib;
using System.Collections.Generic;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    /// <summary>
    /// A factory recipe. RecipeId identifies the drop table.
    /// </summary>
    [GooglePageRef("RECIPES")]
    public class FabriqueReciepes
    {
        /// <summary>
        /// Drop table ID
        /// </summary>
        public string RecipeId;
        /// <summary>
        /// Product ID
        /// </summary>
        public string ProductId;

        public string FactoryID;
        /// <summary>
        /// How many product ids will be dropped as a result
        /// </summary>
        public int Count;
        ///<summary>
        /// What units the product will be produced from
        /// </summary>
        public Dictionary<string,int> Requirements;
        /// <summary>
        /// Product creation time
        /// </summary>
        public int CraftTimeInSeconds;
    }
}
