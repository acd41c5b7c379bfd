/*
 * Stores player experience and derives the level from the ExperienceDef thresholds loaded in
 * AfterSetState. Each def maps a level to an absolute XP amount. The level is the highest
 * contiguous level, counting from 1, whose threshold is at most the current XP. Adding XP pushes
 * an XPUpdateEvent, then compares the new level with a cached one to push level-up events and
 * reset PlayerStatsModule.
 */
using System;
using ConcreteSharedLogic.src.Items;
using MessagePack;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.Core;
using SharedLogic.SharedLogic.src.Core;

namespace ConcreteSharedLogic.Modules
{
    [MessagePackObject]
    public class Experience
    {
        [Key(0)] public SafeFloat XP;
        [Key(1)] public long LastExpGettingTime;
    }

    public class ExperienceModule : ModuleBase<Experience>
    {
        /// <summary>
        /// Level as of the last check. Compared in CheckForNewLevel to detect gains.
        /// </summary>
        private int _currentLevel;
        
        private System.Collections.Generic.List<ExperienceDef> _experience;
        /// <summary>
        /// Level to absolute XP threshold. Rebuilt on every state set.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, int> _lvlToExpMap;

        public ExperienceModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        public float GetXP()
        {
            return State.XP.Value;
        }

        public long GetLastTimestamp()
        {
            return State.LastExpGettingTime;
        }

        /// <summary>
        /// Walks levels from 1 and stops at the first missing level or the first threshold above
        /// XP. For example, thresholds {1:0, 2:100, 3:250} with XP 120 give level 2. Without a
        /// level 1 entry the result is 0.
        /// </summary>
        public int GetLvl() {
            int curLvl = 0;
            for (int i = 1; i < Int32.MaxValue; i++) {
                if (!_lvlToExpMap.ContainsKey(i)) break;
                if (_lvlToExpMap[i] > State.XP.Value) break;
                curLvl = i;
            }
            return curLvl;
        }

        public bool IsMaxLvl()
        {
            return !_lvlToExpMap.ContainsKey(GetLvl() + 1);
        }

        public int XpForLevel(int lvl) {
            if (!_lvlToExpMap.ContainsKey(lvl)) {
                throw new ArgumentOutOfRangeException("lvl");
            }

            return _lvlToExpMap[lvl];
        }
        
        /// <summary>
        /// Returns the absolute threshold of the next level, not the remaining XP, and -1 at max
        /// level.
        /// </summary>
        public int ExpToNextLvl() {
            int currentLvl = GetLvl();
            return !_lvlToExpMap.ContainsKey(currentLvl + 1) ? -1 : _lvlToExpMap[currentLvl + 1];
        }

        protected override void AfterSetState()
        {
            base.AfterSetState();

            _experience = Definitions.GetAll<ExperienceDef>();

            _lvlToExpMap = new System.Collections.Generic.Dictionary<int, int>();
            foreach (ExperienceDef exp in _experience) {
                // Dictionary.Add throws on a duplicate Lvl among the definitions.
                _lvlToExpMap.Add(exp.Lvl, exp.XpAbs);
            }

            _currentLevel = GetLvl();
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new Experience() {
                XP = new SafeFloat()
            };
            State.XP.Value = 0;
        }

        internal void AddXPByReason(int count)
        {
            State.XP.Value += count;
            State.LastExpGettingTime = SharedTime.GetTimestamp(true);
            
            SharedLogic.EventManager.PushEvent(new XPUpdateEvent());
            CheckForNewLevel();
        }

        [SharedLogicCommand]
        internal void AddExp(int counter)
        {
            if (ExpToNextLvl() != -1)
            {
                State.XP.Value += counter;
                SharedLogic.EventManager.PushEvent(new XPUpdateEvent());
                CheckForNewLevel();
            }
        }

        private void CheckForNewLevel()
        {
            if (GetLvl() != _currentLevel)
            {
                // Pushes one LevelUpEvent per level gained. Going from level 2 to level 4 pushes
                // two.
                for (int i = 0; i < GetLvl() - _currentLevel; i++)
                {
                    SharedLogic.EventManager.PushEvent(new LevelUpEvent());

                }
                SharedLogic.Get<PlayerStatsModule>().Reset();
                _currentLevel = GetLvl();
            } 
        }
    }
}
