/*
 * Display states of a craft element, from Unavailable (0) to CantOpen (4).
 */
namespace SimpleUI.Craft
{
    public enum CraftElementState
    {
        Unavailable,
        CanOpen,
        Opened,
        Empty,
        CantOpen
    }
}
