using ExportLib;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    /// <summary>
    /// An island that can appear at random, with a lifetime where 0 means it never expires.
    /// </summary>
    [GooglePageRef("RANDOMISLAND")]
    public class RandomIslandConfig
    {
        /// <summary>
        /// Название профиля информации об острове
        /// </summary>
        public string IslandName;

        /// <summary>
        /// Время жизни острова (0 - вечный)
        /// </summary>
        public int LifeTime;

        /// <summary>
        /// А дойдет ли игрок?
        /// </summary>
        public bool CanReachInTime;
    }
}
