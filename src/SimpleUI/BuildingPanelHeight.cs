/*
 * Two panel positions: Show is 0 and Hide is 1.
 */
namespace SimpleUI
{
    public enum BuildingPanelHeight
    {
        Show,
        Hide
    }
}
