/*
 * Objects that support an extract action through a single Extract method.
 */
namespace Core
{
    public interface IExtractable
    {
        void Extract();
    }
}
