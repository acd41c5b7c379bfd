/*
 * Objects that can be removed through one parameterless Remove call.
 */
namespace Core.Building
{
    public interface IRemovable
    {
        void Remove();
    }
}
