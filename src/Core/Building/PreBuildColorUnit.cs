/*
 * One preview tint that is visible only while stability lies inside its configured range.
 */
using System;
using UnityEngine;

namespace Core.Building
{
    [Serializable]
    public class PreBuildColorUnit
    {
        [SerializeField] private string _name;
        [SerializeField] private GameObject _colorObject;

        [SerializeField] private float _minStability;
        [SerializeField] private float _maxStability;


        public void Hide()
        {
            _colorObject.SetActive(false);
        }

        /// <summary>
        /// Both bounds are inclusive. With min 0.5 and max 1, a stability of exactly 0.5 or 1 shows
        /// the object.
        /// </summary>
        public void ShowIfCan(float stability)
        {
            bool canPlace = stability >= _minStability && stability <= _maxStability;

            _colorObject.SetActive(canPlace);
        }
    }
}
