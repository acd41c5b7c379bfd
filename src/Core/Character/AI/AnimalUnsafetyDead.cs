/*
 * Death state of the unsafety animal machine: entering disables the configured collider, fires the
 * death trigger on the entity's animator and clears the aggressive flag; Execute and Exit do
 * nothing.
 */
using FSM;
using System;
using UnityEngine;

namespace Core.Character.AI
{
    [Serializable]
    public class AnimalUnsafetyDead : FSMState<UnSafetyInput, UnSafetyInput.States>
    {
        [SerializeField] private string _deadTriggerName = "IsDeath";
        [SerializeField] private Collider _collider;

        private Animator _anim;
        public override UnSafetyInput.States StateID => UnSafetyInput.States.Dead;

        public override void Enter()
        {
            _collider.enabled = false;
            _anim = _entity.GetAnimator();
            _anim.SetTrigger(_deadTriggerName);
            _entity.SetAgressive(false);
        }

        public override void Execute()
        {
        }

        public override void Exit()
        {
        }
    }
}
