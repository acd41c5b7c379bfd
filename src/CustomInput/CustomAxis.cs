/*
 * A named input axis whose value is the sum of a field set by on-screen controls and Unity's
 * legacy Input.GetAxis for the same name. A static dictionary maps names to axes so any code can
 * find a control's axis.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CustomInput
{
    public class CustomAxis
    {
        public static Dictionary<string, CustomAxis> AllAxis = new Dictionary<string, CustomAxis>();

        public float Value;
        private string _name;

        public CustomAxis(string name)
        {
            _name = name;
        }

        public float GetAxisValue() =>
            Value + Input.GetAxis(_name);
    }
}
