namespace ConcreteSharedLogic.Modules
{
    /// <summary>
    /// Pushed by ExperienceModule once for every level gained.
    /// </summary>
    public class LevelUpEvent
    {
    }

    /// <summary>
    /// Pushed by ExperienceModule whenever experience is added; listeners reread it.
    /// </summary>
    public class XPUpdateEvent
    {
    }
}
