/*
 * Input for auto-harvest: an aggressiveness flag and the owner's own Transform.
 */
using UnityEngine;

namespace Core.Character.InputSpace
{
    public interface IAutoHarvestInput
    {
        bool GetIsAgressive();
        Transform GetSelfTransform();
    }
}
