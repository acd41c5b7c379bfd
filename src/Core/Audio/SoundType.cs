/*
 * Sound kinds; None is zero, so an unset field holds None.
 */
namespace Core.Audio
{
    public enum SoundType
    {
        None,
        Attack,
        Death,
        Extract,
        Hited
    }
}
