/*
 * Bridges the player object to the shared-logic PlayerStatsModule and ExperienceModule. OnEnable
 * fetches the modules, subscribes to level-up, starved and dehydrated events, and publishes this
 * instance through the static PlayerStats; OnDisable undoes both. Incoming damage plays the
 * attacker's attack sound and is passed to the stats module. Analytics are sent when that module
 * reports a death caused by an Enemy-tagged sender. HeroDie runs a one-time death sequence:
 * animation, events, save, and then a fade into the DeadPopUp.
 */
using System.Collections;
using Anal;
using ConcreteSharedLogic.src;
using Core.Audio;
using Core.Character;
using Core.Character.InputSpace;
using Core.Environments;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using UnityEngine.Events;

using ConcreteLogicModules = ConcreteSharedLogic.Modules;

namespace Core.Stats
{
    public class SharedLogicPlayerStats : MonoBehaviour, IStatsable
    {
        /// <summary>
        /// Set in OnEnable and cleared in OnDisable only when SharedLogic is still present; a
        /// second enabled instance would overwrite the first.
        /// </summary>
        public static SharedLogicPlayerStats PlayerStats;

        public UnityEvent OnDie;
        public UnityEvent OnStarved;
        public UnityEvent OnDehydrated;

        private ConcreteLogicModules.PlayerStatsModule _statsModule;
        private ConcreteLogicModules.ExperienceModule _expModule;
        private Animator _animator;
        private EquipmentModule _equipmodule;
        /// <summary>
        /// Set only by the Die coroutine and never reset here. It gates ProceedDamage and repeated
        /// deaths, and through DamageReceiver.CanBeDamaged it also gates further hits.
        /// </summary>
        private bool _isDied;

        private void Start()
        {
            _equipmodule = UnitySharedLogic.Instance.SharedLogic.Get<EquipmentModule>();
            _animator = GetComponent<Animator>();
        }

        /// <summary>
        /// Runs before Start and again on every re-enable, so the module references and the three
        /// subscriptions are refreshed each time the object is enabled.
        /// </summary>
        private void OnEnable()
        {
            _statsModule = UnitySharedLogic.Instance.SharedLogic.Get<ConcreteLogicModules.PlayerStatsModule>();
            _expModule = UnitySharedLogic.Instance.SharedLogic.Get<ConcreteLogicModules.ExperienceModule>();
            
            UnitySharedLogic.Instance.SharedLogic.EventManager.SubscribeTo<ConcreteLogicModules.LevelUpEvent>(LevelUpHandler);
            UnitySharedLogic.Instance.SharedLogic.EventManager.SubscribeTo<ConcreteLogicModules.PlayerStatsStarvedEvent>(Starved);
            UnitySharedLogic.Instance.SharedLogic.EventManager.SubscribeTo<ConcreteLogicModules.PlayerStatsDehydratedEvent>(Dehydrated);
            PlayerStats = this;
        }

        private void LevelUpHandler(ConcreteLogicModules.LevelUpEvent eventData)
        {
            OnLvlUp();
        }

        private void OnLvlUp()
        {
            // Sends the new level together with the current money amount to AnalManager, looking
            // both modules up afresh instead of using _expModule.
            Anal.AnalManager.PushLvlUp( UnitySharedLogic.Instance.SharedLogic.Get<ConcreteLogicModules.ExperienceModule>().GetLvl(), UnitySharedLogic.Instance.SharedLogic.Get<MoneyModule>().GetMoneyAmount());
        }

        private void OnDisable()
        {
            // When SharedLogic is null, nothing is unsubscribed and PlayerStats keeps pointing at
            // this instance.
            if (UnitySharedLogic.Instance.SharedLogic != null)
            {
                UnitySharedLogic.Instance.SharedLogic.EventManager.UnSubscribeTo<ConcreteLogicModules.LevelUpEvent>(LevelUpHandler);
                UnitySharedLogic.Instance.SharedLogic.EventManager.UnSubscribeTo<ConcreteLogicModules.PlayerStatsStarvedEvent>(Starved);
                UnitySharedLogic.Instance.SharedLogic.EventManager.UnSubscribeTo<ConcreteLogicModules.PlayerStatsDehydratedEvent>(Dehydrated);
                PlayerStats = null;
            }
        }

        public void ProceedDamage(float value, GameObject sender)
        {
            if (!_isDied)
            {
                // A null sender has no sound controller, so no attack sound plays for it.
                var soundController = sender != null ? sender.GetComponent<IslandObjectSoundController>() : null;
                if (soundController != null && soundController.enabled)
                {
                    soundController.PlaySingle(SoundType.Attack);
                }

                // A true result from the stats module is treated as the player's death. The report
                // needs a non-null, Enemy-tagged sender and uses its IslandMob ID, or "Undefined"
                // when there is none.
                if (_statsModule.ProceedDamage(value) && sender != null && sender.CompareTag("Enemy"))
                {
                    IslandMob mob = sender.GetComponent<IslandMob>();
                    string mobId = mob == null ? "Undefined" : mob.GetMobID();
                    AnalManager.PlayerDied(UnitySharedLogic.Instance.SharedLogic.Get<ConcreteLogicModules.ExperienceModule>().GetLvl(), mobId, SceneNames.CurrentScene);
                }
            }
        }

        public void AddHunger(float value)
        {
            _statsModule.AddHunger(value);
        }

        public void AddThirst(float value)
        {
            _statsModule.AddThirst(value);
        }

        public void ResetStats()
        {
            _statsModule.Reset();
        }
        
        public float GetHealth()
        {
            return _statsModule.GetHealth();
        }

        public float GetHunger()
        {
            return _statsModule.GetHunger();
        }

        public float GetThirst()
        {
            return _statsModule.GetThirst();
        }

        public bool IsDied()
        {
            return _isDied;
        }

        [SerializeField] private float _characterMoverCoef = 1.0f;
        private float MagicKoeffForSpeed = 20;

        /// <summary>
        /// Repeat calls start new coroutines that return at once because _isDied is already set.
        /// </summary>
        public void HeroDie()
        {
            StartCoroutine(Die());
        }

        private IEnumerator Die()
        {
            if (!_isDied)
            {
                // Set before any yield, so a second Die coroutine started during the animation
                // wait does nothing.
                _isDied = true;
                
                _animator.SetTrigger(AnimatorHashes.Death);
                OnDie.Invoke();
                GetComponent<PlayerAutoHarvester>().enabled = false;
                
                // The death position is registered and the game saved right away, before any of
                // the waiting below.
                UnitySharedLogic.Instance.SharedLogic.Get<IslandObjectsModule>().RegisterDeath(SharedVector3.FromVector(transform.position));

                SimpleUI.YesNoDialog.YesNoDialog.DestroyCurrent();
                
                UnitySharedLogic.Instance.Save();

                // A trigger takes effect on a later frame, so this polls at end of frame until
                // layer 0 is in the Death state before its length is read.
                while (!_animator.GetCurrentAnimatorStateInfo(0).IsName("Death"))
                {
                    yield return new WaitForEndOfFrame();
                }
                
                // Waits until 2 s before the clip ends so that the 2 s fade finishes with it; a 5
                // s clip waits 3 s, and a clip of 2 s or less gives no real wait.
                yield return new WaitForSeconds(_animator.GetCurrentAnimatorStateInfo(0).length - 2.0f);
                
                SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<SimpleUI.FadeView>().Show(2.0f, ()
                    => SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<DeadPopUp>().Show(), SimpleUI.FadeView.FadeType.FadeIn);
                // The popup opens in the fade's callback, so StatsTicker is switched off as soon
                // as the fade starts, ahead of the popup.
                GetComponent<StatsTicker>().enabled = false;
            }
        }

        private void Dehydrated(ConcreteLogicModules.PlayerStatsDehydratedEvent eventData)
        {
            OnDehydrated.Invoke();
        }

        private void Starved(ConcreteLogicModules.PlayerStatsStarvedEvent eventData)
        {
            OnStarved.Invoke();
        }

        private void Update()
        {
            
        }
    }
}
