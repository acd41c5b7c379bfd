/*
 * Defines a serializable milestone that holds a progress percentage and a DropApplied flag. Also
 * defines a UnityEvent type that hands a milestone to its listeners, so both can be set up in the
 * inspector.
 */
using UnityEngine;
using UnityEngine.Events;

namespace GALMEZA
{
    [System.Serializable]
    public class MilestoneReachedEvent : UnityEvent<ProgressMilestone>
    {

    }
    
    [System.Serializable]
    public class ProgressMilestone
    {
        [SerializeField] private float _progressPercent;

        public float ProgressPercent => _progressPercent;

        [Header("Debug info. If true - drop was applied to target")]
        public bool DropApplied = false;
        
        public void SetPercent(float percent)
        {
            _progressPercent = percent;
        }

    }
}
