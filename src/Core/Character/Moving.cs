/*
 * Holds string names, editable in the inspector, for vertical, horizontal, state and rotation
 * entries.
 */
using System;

namespace Core.Character
{
    [Serializable]
    public class Moving
    {
        public string Vertical = "Vert";
        public string Horizontal = "Hor";

        public string State = "State";
        public string IsRot = "isRot";
        public string Rot = "Rot";
    }
}
