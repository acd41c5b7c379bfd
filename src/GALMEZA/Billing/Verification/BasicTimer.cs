using System.Collections;
using UnityEngine;

namespace GALMEZA.Billing.Verification
{
    /// <summary>
    /// Fires after a fixed number of seconds, once or on every loop when infinite.
    /// </summary>
    public class BasicTimer : Timer
    {
        private readonly float _seconds;

        public BasicTimer(MonoBehaviour beh, OnTimerCompleteCallback callback, bool isInfinite, float seconds)
            : base(beh, callback, isInfinite)
        {
            _seconds = seconds;
        }

        protected override IEnumerator TimerBehaviour()
        {
            yield return new WaitForSeconds(_seconds);
        }
    }
}
