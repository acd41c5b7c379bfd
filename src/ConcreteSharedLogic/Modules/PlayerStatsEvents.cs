namespace ConcreteSharedLogic.Modules
{
    /// <summary>
    /// The player stats events carry no data; listeners reread PlayerStatsModule.
    /// </summary>
    public class PlayerStatsHealthChangedEvent
    {
    }

    public class PlayerStatsDieEvent
    {
    }

    public class PlayerStatsStarvedEvent
    {
    }

    public class PlayerStatsDehydratedEvent
    {
    }

    public class PlayerStatsNameChangedEvent
    {
    }
}
