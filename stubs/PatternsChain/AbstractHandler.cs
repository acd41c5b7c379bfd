// Stand-in for PG.Patterns.Chain: the base of a chain of responsibility. The game's handlers only
// derive from it and never chain, so it holds nothing.
namespace PG.Patterns.Chain
{
    public abstract class AbstractHandler<T>
    {
    }
}
