/*
 * Tracks whether a pooled effect is in use, tying the flag to the GameObject's active state so a
 * reserved effect is shown and an idle one hidden.
 */
using UnityEngine;

namespace Effects
{
    public class EffectPoolObject : MonoBehaviour
    {
        public bool IsReserved { get; set; }

        public void SetActive(bool isActive)
        {
            gameObject.SetActive(isActive);
        }

        public void Reserve()
        {
            SetActive(true);
            IsReserved = true;
        }

        public void RemoveReserve()
        {
            SetActive(false);
            IsReserved = false;
        }
    }
}
