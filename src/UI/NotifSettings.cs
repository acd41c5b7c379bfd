/*
 * Immutable data for one queued notification: its text, an optional icon, and the type that picks
 * which controller shows it.
 */
namespace UI
{
    public class NotifSettings
    {
        public string Text { get; private set; }
        public UnityEngine.Sprite Sprite { get; private set; }
        public NotifType NotifType { get; private set; }

        public NotifSettings(string text, UnityEngine.Sprite sprite, NotifType notifType)
        {
            Text = text;
            Sprite = sprite;
            this.NotifType = notifType;
        }
    }
}
