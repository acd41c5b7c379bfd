/*
 * The kinds of notification an INotifController reports as its NotifType.
 */
namespace UI
{
    public enum NotifType
    {
        Default,
        Small,
        Big,
        QuestCompleted
    }
}
