/*
 * Fixed settings for a CmdWait: duration in seconds, callbacks for completion, each running frame
 * and failure, a failure condition checked every frame, and flags for scene-load survival and
 * destruction after completion. By default only the completion callback is set, and the command is
 * destroyed when it finishes.
 */
using System;

namespace Core.Commands
{
    public class CmdWaitData
    {
        public readonly float ExecutionTime;
        public readonly Action OnComplete;
        public readonly Action OnExecute;
        public readonly Action OnFail;
        public readonly Func<bool> FailCondition;
        public readonly bool KeepAlive;
        public readonly bool DestroyAfterComplete;


        public CmdWaitData(float executionTime, Action onComplete, Action onExecute = null, Action onFail = null, Func<bool> failCondition = null,
            bool keepAlive = false, bool destroyAfterComplete = true)
        {
            ExecutionTime = executionTime;
            OnComplete = onComplete;
            OnExecute = onExecute;
            OnFail = onFail;
            FailCondition = failCondition;
            KeepAlive = keepAlive;
            DestroyAfterComplete = destroyAfterComplete;
        }
    }
}
