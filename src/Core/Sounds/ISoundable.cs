/*
 * Plays a sound either without a position or at a world position.
 */
using UnityEngine;

namespace Core.Sounds
{
    public interface ISoundable
    {
        void PlaySound();
        void PlaySound(Vector3 position);
    }
}
