using ExportLib;
using System.Collections.Generic;


namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    /// <summary>
    /// One craft recipe, read from the CRAFT sheet.
    /// </summary>
    [GooglePageRef("CRAFT")]
    public class CraftRecipe
    {
        /// <summary>
        /// Product id
        /// </summary>
        public string ProductId;
        /// <summary>
        /// Number of product per craft
        /// </summary>
        public int Count;
        /// <summary>
        ///  What units the product will be produced from
        /// </summary>
        public Dictionary<string,int> Requirements;
        /// <summary>
        /// Product creation time
        /// </summary>
        public int CraftTimeInSeconds;
        /// <summary>
        /// how much cost to learn the recipe
        /// </summary>
        public int OpenCost;
        /// <summary>
        /// What level need to open this fabrique
        /// </summary>
        public int RequiredLevel;
        /// <summary>
        /// The maximum number of craft iterations that the player can get
        /// </summary>
        public int Limit;
        /// <summary>
        /// The cell has no comment in the sheet; this is the opened flag read from the data.
        /// </summary>
        public bool IsOpened;
    }
}
