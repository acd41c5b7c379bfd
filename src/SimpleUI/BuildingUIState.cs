/*
 * BuildingShower returns this state; here Hide is 0, the reverse of BuildingPanelHeight.
 */
namespace SimpleUI
{
    public enum BuildingUIState
    {
        Hide,
        Show
    }
}
