/*
 * A slot's place: which storage it is in, and which stack index within it.
 */
namespace SimpleUI.Inventory
{
    public interface IStoragableSlot
    {
        int StorageIndex { get; }
        int IndexOfStack { get; }
    }
}
