/*
 * The role of a fabrique slot: Item, Fire or Result.
 */
namespace SimpleUI.Inventory.Fabriques
{
    public enum FabriqueSlotType
    {
        Item,
        Fire,
        Result
    }
}
