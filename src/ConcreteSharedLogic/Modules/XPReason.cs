/*
 * Reasons for gaining experience; Default is the only value listed.
 */
namespace ConcreteSharedLogic.Modules
{
    public enum XPReason
    {
        Default
    }
}
