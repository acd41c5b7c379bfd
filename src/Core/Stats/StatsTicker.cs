/*
 * Drains hunger and thirst on fixed timers once the tutorial is complete, and deals periodic
 * damage while the player is starved or dehydrated. Each timer counts down by Time.deltaTime and,
 * on reaching zero, is reset to its full step before the stat changes, so any overshoot is
 * dropped.
 */
using System.Collections;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;

namespace Core.Stats 
{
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
        /// <summary>
        /// Public so they show in the inspector; Start overwrites them with the step values.
        /// </summary>
        public float _hungerTimer;
        public float _thirstTime;
        public float _damageTime;
        
        void Start() 
        {
            _tutorialModule = UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>();
            _playerStats = GetComponent<SharedLogicPlayerStats>();
            _playerStatsModule = UnitySharedLogic.Instance.SharedLogic.Get<PlayerStatsModule>() as PlayerStatsModule;
            _hungerTimer = _hungerTimeStep;
            _thirstTime = _thirstTimeStep;
            _damageTime = _damageTimeStep;
        }

        void Update()
        {
            // Hunger and thirst stay full while the tutorial runs.
            if (!_tutorialModule.IsTutorialCompleted())
            {
                return;
            }

            _hungerTimer -= Time.deltaTime;
            if (_hungerTimer <= 0)
            {
                _hungerTimer = _hungerTimeStep;
                // With the defaults, hunger drops by 1 about every 15 seconds; thirst below works
                // the same way.
                _playerStats.AddHunger(-_hungerValueStep);
            }

            _thirstTime -= Time.deltaTime;
            if (_thirstTime <= 0)
            {
                _thirstTime = _thirstTimeStep;
                _playerStats.AddThirst(-_thirstValueStep);
            }

            // A starved or dehydrated player loses health every damage step.
            if (!_playerStatsModule.IsStarved() && !_playerStatsModule.IsDehydrated())
            {
                // Resetting here means damage starts a full step after the player becomes starved
                // or dehydrated.
                _damageTime = _damageTimeStep;
                return;
            }

            _damageTime -= Time.deltaTime;
            if (_damageTime <= 0)
            {
                _damageTime = _damageTimeStep;
                // The two conditions add up: with the defaults, a player who is both starved and
                // dehydrated takes 2 damage every 10 seconds.
                var damage = (_playerStatsModule.IsStarved() ? _damageOnStarved : 0) + (_playerStatsModule.IsDehydrated() ? _damageOnDegyDrated : 0);
                _playerStats.ProceedDamage(damage, gameObject);
            }
        }
    }
}
