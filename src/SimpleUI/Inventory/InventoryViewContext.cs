/*
 * The screen an inventory view is shown in, such as Fabrique or TradingView.
 */
namespace SimpleUI.Inventory
{
	public enum InventoryViewContext
	{
		PlayerDoll,
		OtherStorage,
		CommonTrade,
		Fabrique,
		TradingView
	}
}
