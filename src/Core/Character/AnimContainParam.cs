/*
 * Reports whether an Animator's controller defines a parameter with the given name hash, by
 * checking each parameter in turn.
 */
using UnityEngine;

namespace Core.Character
{
    public class AnimContainParam
    {
        public static bool ContainsParam(Animator anim, int paramID)
        {
            foreach (AnimatorControllerParameter param in anim.parameters)
                if (param.nameHash == paramID)
                    return true;

            return false;
        }
    }
}
