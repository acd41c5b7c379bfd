/*
 * Runs a repeating or one-shot wait on a host MonoBehaviour's coroutines. Loop yields the
 * subclass's TimerBehaviour and then invokes the callback; a one-shot timer stops itself before
 * the callback, and an infinite one loops again. IsRunning reports whether a loop enumerator is
 * held.
 */
using System.Collections;
using UnityEngine;

namespace GALMEZA.Billing.Verification
{
    public delegate void OnTimerCompleteCallback(Timer timer);

    public abstract class Timer
    {
        private MonoBehaviour _coroutineRunner;

        private OnTimerCompleteCallback _completeCallback;

        private IEnumerator _loopCoroutine;

        public bool IsRunning { get { return _loopCoroutine != null; } }

        public bool IsInfinite { get; private set; }

        protected Timer(MonoBehaviour beh, OnTimerCompleteCallback callback, bool isInfitite)
        {
            _coroutineRunner = beh;

            _completeCallback = callback;

            IsInfinite = isInfitite;
        }

        protected abstract IEnumerator TimerBehaviour();

        private IEnumerator Loop()
        {
            while(true)
            {
                yield return TimerBehaviour();

                // Stop clears the field before the callback, so IsRunning reads false inside a
                // one-shot callback, and the callback can call Run to start the timer over.
                if (!IsInfinite)
                {
                    Stop();
                }

                if (_completeCallback != null)
                {
                    _completeCallback(this);
                }
            }
        }

        public void Run()
        {
            // Stop nulls the field, so each Run creates a new Loop and the wait starts from zero
            // rather than resuming.
            Stop();

            if (_loopCoroutine == null)
            {
                _loopCoroutine = Loop();
            }

            _coroutineRunner.StartCoroutine(_loopCoroutine);
        }

        public void Stop()
        {
            if(_loopCoroutine != null)
            {
                _coroutineRunner.StopCoroutine(_loopCoroutine);
            }

            _loopCoroutine = null;
        }
    }
}
