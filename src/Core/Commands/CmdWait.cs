/*
 * A command that waits for a set time on a coroutine, calling OnExecute each frame and OnComplete
 * at the end, with optional failure and self-destruction. Get creates a GameObject that carries
 * the command and configures it from a CmdWaitData. Execute starts the wait only from the Inited
 * state. Pause and Undo both stop it, and Undo also resets progress so Execute can run it again.
 */
using System.Collections;
using UnityEngine;
using System;

namespace Core.Commands
{
    public class CmdWait : MonoCommand
    {
        private CmdWaitData _data;

        private Action OnComplete;
        private Action OnExecute;
        private Action OnFail;
        private Func<bool> FailCondition;
        float _executionTime;
        float _tempExec;
        bool _destroyAfterComplete;

        /// <summary>
        /// Can go slightly negative, because elapsed time overshoots the duration by part of the
        /// last frame.
        /// </summary>
        public float EstimateInSeconds => _executionTime - _tempExec;
        public float ExecutedTime => _tempExec;

        /// <summary>
        /// For example, 1.5 s elapsed out of 3 gives 0.5.
        /// </summary>
        public float Progress => Mathf.Clamp01(_tempExec / _executionTime);

        public CMDState CurrentState { get; private set; }

        public void Construct(CmdWaitData data)
        {
            _data = data;
            OnComplete = _data.OnComplete;
            OnExecute = _data.OnExecute;
            OnFail = _data.OnFail;
            FailCondition = _data.FailCondition;
            _executionTime = _data.ExecutionTime;
            _destroyAfterComplete = _data.DestroyAfterComplete;
            _tempExec = 0;
            CurrentState = CMDState.Inited;
        }

        public override void Execute()
        {
            // A paused command stays Paused and is not restarted here; only Undo returns it to
            // Inited.
            if (CurrentState == CMDState.Inited && CurrentState != CMDState.Paused)
                StartCoroutine(WaitCoroutine());
        }

        private void Fail()
        {
            // Fail is called from inside the coroutine, and stopping takes effect at the next
            // yield, so that frame's OnExecute and time step still run.
            StopAllCoroutines();
            CurrentState = CMDState.Fail;
            OnFail?.Invoke();
        }

        public void Pause()
        {
            StopAllCoroutines();
            CurrentState = CMDState.Paused;
        }

        public void SetExecutedTime(float time)
        {
            _tempExec = time;
        }

        IEnumerator WaitCoroutine()
        {
            CurrentState = CMDState.Running;

            while (_tempExec < _executionTime)
            {
                if (FailCondition != null && FailCondition.Invoke())
                    Fail();

                OnExecute?.Invoke();
                // Elapsed time grows by deltaTime per frame, so a 2 s wait at 60 fps takes about
                // 120 frames.
                SetExecutedTime(_tempExec + Time.deltaTime);
                yield return null;
            }

            CurrentState = CMDState.Complete;
            OnComplete?.Invoke();

            // With the default DestroyAfterComplete, the command's GameObject is removed after
            // OnComplete.
            if (_destroyAfterComplete)
                Destroy(gameObject);
        }

        public override void Undo()
        {
            StopAllCoroutines();
            CurrentState = CMDState.Inited;
            _tempExec = 0;
        }

        public static CmdWait Get(CmdWaitData data)
        {
            GameObject go = new GameObject("cmdWait_exectionTime:" + data.ExecutionTime);
            CmdWait cmd = go.AddComponent<CmdWait>();
            cmd.Construct(data);

            // KeepAlive lets the command survive scene loads.
            if (data.KeepAlive)
                DontDestroyOnLoad(go);

            return cmd;
        }

        public enum CMDState
        {
            Inited = 0,
            Running = 1,
            Paused = 2,
            Complete = 3,
            Fail = 4
        }
    }
}
