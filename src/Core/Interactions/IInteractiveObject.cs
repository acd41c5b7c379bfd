/*
 * Empty marker interface; implementing it only tags a type as interactive.
 */
namespace Core.Interactions
{
    public interface IInteractiveObject
    {
    }
}
