/*
 * Interaction icon kinds; Default, value zero, is the only one.
 */
namespace Core.Interactions
{
    public enum IconInteractionType
    {
        Default
    }
}
