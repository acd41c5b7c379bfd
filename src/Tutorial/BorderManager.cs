/*
 * Turns on the boundary objects of the current tutorial step and supplies that step's spawn point.
 * Each BorderUnit, set in the Inspector, pairs a step with an optional border object and a spawn
 * Transform. SetupBorders first turns every border off, so only the given step's borders stay on,
 * and none do for Completed.
 */
using System;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;

namespace Tutorial
{
    public class BorderManager : MonoBehaviour
    {
        [SerializeField]
        private BorderUnit[] _borderUnits;
        
        [Serializable]
        class BorderUnit
        {
            public TutorialStep Step;
            
            [SerializeField]
            private GameObject _borderObj;
            [SerializeField]
            private Transform _spawnPoint;
            
            public void ActivateBorders(bool activate)
            {
                // A unit without a border object is skipped, so a unit can exist just to carry a
                // spawn point.
                if (_borderObj != null)
                {
                    _borderObj.SetActive(activate);
                }
            }
            
            public Transform GetSpawnPoint()
            {
                return _spawnPoint;
            }
        }
        
        public void SetupBorders(TutorialStep step)
        {
            DisableAllBorders();
            
            if (step == TutorialStep.Completed)
            {
                return;
            }
            
            for (int i = 0; i < _borderUnits.Length; i++)
            {
                BorderUnit borderUnit = _borderUnits[i];
                
                // Several units may share a step, and all of them are switched on.
                if (borderUnit.Step == step)
                {
                    borderUnit.ActivateBorders(true);
                }
            }
        }

        public Transform GetSpawnPoint(TutorialStep step)
        {
            // Returns the spawn point of the first unit with this step, or null when none matches.
            for (int i = 0; i < _borderUnits.Length; i++)
            {
                BorderUnit borderUnit = _borderUnits[i];
                
                if (borderUnit.Step == step)
                {
                    return borderUnit.GetSpawnPoint();
                }
            }
            
            return null;
        }
        
        private void DisableAllBorders()
        {
            for (int i = 0; i < _borderUnits.Length; i++)
            {
                _borderUnits[i].ActivateBorders(false);
            }
        }
    }
}
