/*
 * Death state of the safety animal machine: on entry it disables the configured collider, fires
 * the death trigger on the entity's animator and clears the fled flag; Execute and Exit do
 * nothing.
 */
using System;
using UnityEngine;

namespace Core.Character.AI
{
    [Serializable]
    public class AnimalSafetyDead : FSM.FSMState<SafetyInput, SafetyInput.States>
    {
        [SerializeField] private string _deadTriggerName = "IsDeath";
        [SerializeField] private Collider _collider;

        private Animator _anim;
        public override SafetyInput.States StateID => SafetyInput.States.Dead;

        public override void Enter()
        {
            _collider.enabled = false;
            _anim = _entity.GetAnimator();
            _anim.SetTrigger(_deadTriggerName);
            _entity.SetFleed(false);
        }

        public override void Execute(){}

        public override void Exit(){ }
    }
}
