/*
 * Movement tuning used by CharacterMoving: animator sensitivity, standing-turn threshold in
 * degrees, and look-at IK weights.
 */
using System;
using UnityEngine;

namespace Core.Character
{
    [Serializable]
    public class MoveStats
    {
        public float IKClamp;
        public float AnimSens = 7;
        public float RotationLuft = 60;
        public float IKWeight = 1;
        public float IKBodyWeight = .7f;
        public float IKHeadWeight = .9f;
        public float IKEyesWeight = 1f;
    }
}
