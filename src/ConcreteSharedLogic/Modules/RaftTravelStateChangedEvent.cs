namespace ConcreteSharedLogic.Modules
{
    /// <summary>
    /// Вызывается, когда состояние игрока переходит с острова на остров (и когда переходит с / на корабль)
    /// </summary>
    public struct RaftTravelStateChangedEvent
    {
        public bool IsTravel { get; private set; }
        
        /// <summary>
        /// True while the player is travelling between islands, false once the player arrives.
        /// </summary>
        public RaftTravelStateChangedEvent(bool isTravel)
        {
            IsTravel = isTravel;
        }
    }
}
