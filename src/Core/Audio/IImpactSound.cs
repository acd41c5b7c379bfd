/*
 * Plays one sound chosen by a SoundType value.
 */
namespace Core.Audio
{
    public interface IImpactSound
    {
        void PlaySingle(SoundType soundType);
    }
}
