namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    /// <summary>
    /// Carries no data; listeners reread SkillpointsModule.
    /// </summary>
    public class SkillPointsUpdateEvent
    {
    }
}
