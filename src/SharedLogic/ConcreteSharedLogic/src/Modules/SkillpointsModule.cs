/*
 * Keeps a player's skill point balance in a SafeInt. The balance goes up by one on each
 * LevelUpEvent and down through the Consume command, and a SkillPointsUpdateEvent is pushed after
 * each change. The level-up subscription is made in AfterSetState, so points start accruing only
 * once state has been set.
 */
using System;
using ConcreteSharedLogic.Modules;
using MessagePack;
using Newtonsoft.Json;
using SharedLogic.Core;
using SharedLogic.Extensions;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    [MessagePackObject]
    public sealed class SkillpointsState
    {
        [Key(0)]
        public SafeInt Value;
    }
    public class SkillpointsModule : ModuleBase<SkillpointsState>
    {
        public SkillpointsModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
            
        }

        internal void AddPoints(uint value)
        {
            // The value is added and then clamped, so the balance never exceeds 999999; for
            // example, 999998 plus 5 gives 999999.
            State.Value.Value += (int)value;

            if (State.Value.Value > 999999)
                State.Value.Value = 999999;
            SharedLogic.EventManager.PushEvent(new SkillPointsUpdateEvent());
        }

        [SharedLogicCommand]
        internal void Consume(uint count)
        {
            // The check comes before any change, so a failed Consume leaves the balance alone and
            // pushes no event; for example, with 3 points, Consume(5) throws.
            if (State.Value.Value < count)
                throw new ArgumentException("not enough points for consume");
            
            State.Value.Value -= (int)count;
            
            SharedLogic.EventManager.PushEvent(new SkillPointsUpdateEvent());
        }

        public uint GetPoints()
        {
            return (uint)State.Value.Value;
        }

        protected override void AfterSetState()
        {
            base.AfterSetState();
            
            SharedLogic.EventManager.SubscribeTo<LevelUpEvent>(LevelUpHandler);
        }

        void LevelUpHandler(LevelUpEvent eventData)
        {
            AddPoints(1);
        }
        protected override void MakeDefaultStateProtected()
        {
            State = new SkillpointsState
            {
                Value = new SafeInt()
            };
            State.Value.Value = 0;
        }
    }
}
