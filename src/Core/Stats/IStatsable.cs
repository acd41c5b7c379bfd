/*
 * Applies a damage value to stats, along with the GameObject that sent it.
 */
using UnityEngine;

namespace Core.Stats
{
    public interface IStatsable
    {
        void ProceedDamage(float value, GameObject sender);
    }
}
