/*
 * Tracks the current tutorial step and a short counter for each step. SetStep stores the step and
 * pushes SetStepEvent. IsTutorialCompleted is true only at TutorialStep.Completed, the same value
 * the version five save migration tests before it keeps or drops all saves.
 */
using System.Collections.Generic;
using MessagePack;
using Newtonsoft.Json;
using SharedLogic.Core;
using SharedLogic.Extensions;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    [MessagePackObject]
    public class TutorialState
    {
        [Key(0)]
        public TutorialStep CurrentStep;
        [Key(1)]
        public Dictionary<TutorialStep, short> ExtentedStepData;
    }
    public class TutorialModule : ModuleBase<TutorialState>
    {
        public TutorialModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
            
        }

        internal void SetStep(TutorialStep state)
        {
            State.CurrentStep = state;
            
            SharedLogic.EventManager.PushEvent(new SetStepEvent(state));
        }

        internal TutorialStep GetStep()
        {
            return State.CurrentStep;
        }

        public bool IsTutorialCompleted()
        {
            return State.CurrentStep == TutorialStep.Completed;
        }

        protected override void MakeDefaultStateProtected()
        {
            // A fresh state starts at the step set here, with an empty counter map.
            State = new TutorialState
            {
                CurrentStep = TutorialStep.EyeСontrol,
                ExtentedStepData = new Dictionary<TutorialStep, short>()
            };
        }

        public int GetTutorialStepCounter(TutorialStep stateId)
        {
            // Steps that were never incremented read as 0.
            if (!State.ExtentedStepData.ContainsKey(stateId))
            {
                return 0;
            }

            return State.ExtentedStepData[stateId];
        }

        public void IncreaseTutorialStepCounter(TutorialStep stateId)
        {
            // A missing step is created at 0 and then incremented, so the first call yields 1.
            if (!State.ExtentedStepData.ContainsKey(stateId))
            {
                State.ExtentedStepData.Add(stateId, 0);
            }

            State.ExtentedStepData[stateId]++;
        }
    }
}
