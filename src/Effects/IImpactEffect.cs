/*
 * Plays an impact effect at a position with a rotation vector.
 */
using UnityEngine;

namespace Effects
{
    public interface IImpactEffect
    {
        void Impact(Vector3 pos, Vector3 rot);
    }
}
