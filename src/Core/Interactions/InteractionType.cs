/*
 * Flags: Upgrade is 1 and Destroy is 2, so both combined equal 3.
 */
namespace Core.Interactions
{
    [System.Flags]
    public enum InteractionType
    {
        Default = 0,
        Upgrade = 1,
        Destroy = 2
    }
}
