/*
 * Contract for a controller that shows and cancels notifications of one NotifType.
 */
namespace UI
{
    public interface INotifController
    {
        NotifType NotifType { get; }
        bool ShowsAny { get; }
        bool Show(NotifSettings settings);
        void CancelAll();
    }
}
