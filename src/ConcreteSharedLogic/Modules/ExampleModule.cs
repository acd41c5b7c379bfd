/*
 * Demonstration modules that add two integers as shared-logic commands and keep every result in a
 * serialized list in their state. The two module classes are identical and share the ExampleState
 * type.
 */
using System.Linq;
using MessagePack;
using SharedLogic;
using SharedLogic.Core;

namespace ConcreteSharedLogic.Modules
{
    public class ExampleModule : ModuleBase<ExampleState>
    {
        public ExampleModule(SharedLogicCore sharedLogic) : base(sharedLogic) {
        }
        
        [SharedLogicCommand]
        internal int Sum(int a, int b) {
            int result = a + b;
            State.CalculatedSums.Add(result);
            return a + b;
        }

        public System.Collections.Generic.List<int> GetSums() { 
            // Returns a copy, so callers cannot change the stored list.
            return State.CalculatedSums.ToList();
        }
        
        protected override void MakeDefaultStateProtected() {
            State = new ExampleState() {
                CalculatedSums = new System.Collections.Generic.List<int>()
            };
        }
    }

    /// <summary>
    /// Same behaviour as ExampleModule, with its own separate state instance.
    /// </summary>
    public class ExampleModule2 : ModuleBase<ExampleState>
    {
        public ExampleModule2(SharedLogicCore sharedLogic) : base(sharedLogic) {
        }
        
        [SharedLogicCommand]
        internal int Sum(int a, int b) {
            int result = a + b;
            State.CalculatedSums.Add(result);
            return a + b;
        }

        public System.Collections.Generic.List<int> GetSums() { 
            return State.CalculatedSums.ToList();
        }
        
        protected override void MakeDefaultStateProtected() {
            State = new ExampleState() {
                CalculatedSums = new System.Collections.Generic.List<int>()
            };
        }
    }

    /// <summary>
    /// List of results in call order. Duplicates are kept.
    /// </summary>
    [MessagePackObject]
    public class ExampleState {
        [Key(0)]
        public System.Collections.Generic.List<int> CalculatedSums;
    }
}
