/*
 * Implemented by objects that report their durability as an integer.
 */
namespace ConcreteSharedLogic.src.Items
{
    public interface IDurabityble
    {
        int GetDurability();
    }
}
