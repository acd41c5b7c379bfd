/*
 * Objects that destroy themselves when DestroyThis is called on them.
 */
namespace Core.Environments
{
    public interface IDestoryable
    {
        void DestroyThis();
    }
}
