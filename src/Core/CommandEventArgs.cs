/*
 * Carries one informational string for a command event; subclasses may reassign it.
 */
namespace Core
{
    public class CommandEventArgs
    {
        public string Info { get; protected set; }

        public CommandEventArgs(string info)
        {
            Info = info;
        }
    }
}
