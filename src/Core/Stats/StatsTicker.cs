using System.Collections;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;

namespace Core.Stats 
{
    /// <summary>
    /// Timers start one full step away from firing.
    /// </summary>
    [RequireComponent(typeof(SharedLogicPlayerStats))]
    public class StatsTicker : MonoBehaviour 
    {
        [SerializeField] private float _hungerTimeStep = 15;
        [SerializeField] private float _hungerValueStep = 1;
        [SerializeField] private float _thirstTimeStep = 15;
        [SerializeField] private float _thirstValueStep = 1;
        [SerializeField] private float _damageOnDegyDrated = 1;
        [SerializeField] private float _damageOnStarved = 1;
        [SerializeField] private float _damageTimeStep = 10;

        private SharedLogicPlayerStats _playerStats;
        private PlayerStatsModule _playerStatsModule; 
        private IEnumerator _hungerTicker;
        private IEnumerator _thirstTicker;
        private TutorialModule _tutorialModule;
        public float _hungerTimer;
        public float _thirstTime;
        public float _damageTime;
        
        void Start() 
        {
            _tutorialModule = UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>();
            _playerStats = GetComponent<SharedLogicPlayerStats>();
            _playerStatsModule = UnitySharedLogic.Instance.SharedLogic.Get<PlayerStatsModule>() as PlayerStatsModule;
            // Each countdown begins at its full step, so with the default 15 the first hunger tick
            // comes after 15 seconds.
            _hungerTimer = _hungerTimeStep;
            _thirstTime = _thirstTimeStep;
            _damageTime = _damageTimeStep;
        }
    }
}
