/*
 * Mirrors the shared experience module's state into this component. On enable it subscribes to
 * XP-update and level-up events and recomputes the level and progress within the level, then
 * raises OnXPUpdate, or OnLevelUp when a level-up event arrives. The serialized fields expose the
 * computed values in the inspector and through the getters.
 */
using ConcreteSharedLogic.src;
using UnityEngine;
using UnityEngine.Events;

namespace Core.Stats
{
    public class SharedLogicXP : MonoBehaviour
    {
        [SerializeField] private float _experience;
        [SerializeField]  private float _inherentXP;
        [SerializeField] private int _level;
        public UnityEvent OnXPUpdate;
        public UnityEvent OnLevelUp;
        private ConcreteSharedLogic.Modules.ExperienceModule _experienceModule;

        private void OnEnable()
        {
            _experienceModule = UnitySharedLogic.Instance.SharedLogic.Get<ConcreteSharedLogic.Modules.ExperienceModule>();
            UnitySharedLogic.Instance.SharedLogic.EventManager.SubscribeTo<ConcreteSharedLogic.Modules.XPUpdateEvent>(XPUpdateHandler);
            UnitySharedLogic.Instance.SharedLogic.EventManager.SubscribeTo<ConcreteSharedLogic.Modules.LevelUpEvent>(LevelUpHandler);
            ChangeXP();
        }

        private void OnDisable()
        {
            // Guards against the shared logic being gone when the component is disabled.
            if (UnitySharedLogic.Instance.SharedLogic != null)
            {
                UnitySharedLogic.Instance.SharedLogic.EventManager.UnSubscribeTo<ConcreteSharedLogic.Modules.XPUpdateEvent>(XPUpdateHandler);
                UnitySharedLogic.Instance.SharedLogic.EventManager.UnSubscribeTo<ConcreteSharedLogic.Modules.LevelUpEvent>(LevelUpHandler);
            }
        }

        private void LevelUpHandler(ConcreteSharedLogic.Modules.LevelUpEvent eventData)
        {
            LevelUp();
        }

        private void XPUpdateHandler(ConcreteSharedLogic.Modules.XPUpdateEvent eventData)
        {
            ChangeXP();
        }

        public void ChangeXP()
        {
            _level = _experienceModule.GetLvl();
            // Progress within the current level: for example, if level 3 starts at 200 total XP,
            // then 260 total XP gives 60 here.
            _experience = _experienceModule.GetXP() - _experienceModule.XpForLevel(_level);
            // Fraction of the level completed: with ExpToNextLvl at 300, that is 60 / (300 - 200)
            // = 0.6. A zero span gives Infinity or NaN, not an exception.
            _inherentXP = _experience / (_experienceModule.ExpToNextLvl() - _experienceModule.XpForLevel(_level));

            OnXPUpdate.Invoke();
        }

        public void LevelUp()
        {
            OnLevelUp.Invoke();
        }

        [ContextMenu("Give 1000 exp")]
        public void GetAlotExpDebug()
        {
            _experienceModule.AddExp(1000);
        }

        public int GetLevel()
        {
            return _level;
        }
        
        public float GetInhXP()
        {
            return _inherentXP;
        }
        
        public float GetXP()
        {
            return _experience;
        }
    }
}
