// Stand-in for PG.Patterns.Chain: the base of a chain of responsibility, each handler passing the
// request on to the next one.
namespace PG.Patterns.Chain
{
    public abstract class AbstractHandler<T>
    {
        private AbstractHandler<T> _next;

        public AbstractHandler<T> SetNext(AbstractHandler<T> handler)
        {
            _next = handler;
            return handler;
        }

        public virtual void Handle(T request)
        {
            _next?.Handle(request);
        }
    }
}
