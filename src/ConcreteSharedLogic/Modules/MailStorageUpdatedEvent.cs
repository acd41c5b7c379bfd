/*
 * Empty marker event pushed by MailStorageModule when its mail list changes.
 */
namespace ConcreteSharedLogic.Modules
{
    public class MailStorageUpdatedEvent
    {
    }
}
