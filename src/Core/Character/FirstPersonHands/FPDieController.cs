/*
 * Handles the first-person player's death. A death arrives either from a PlayerStatsDieEvent on
 * the shared-logic event manager, subscribed while enabled, or from direct calls to StartDeath or
 * DieWithDestroy. Dying plays a death sound once, disables the CharacterController, closes all UI,
 * parents the first camera to _deathCameraTransform, calls HeroDie on the stats, and disables
 * attacking, first-person control and colliders. Start marks the player alive only if no death was
 * applied before it ran.
 */
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using Core.Audio;
using Core.Stats;
using MiniMap;
using SharedLogic.ConcreteSharedLogic.src;
using SimpleUI;
using UnityEngine;

namespace Core.Character.FirstPersonHands
{
    [RequireComponent(typeof(CharacterController))]
    [RequireComponent(typeof(Animator))]
    public class FPDieController : MonoBehaviour
    {
        private CharacterController _charContr;
        private IslandObjectSoundController _soundController;
        private SharedLogicPlayerStats _playerStats;
        
        [SerializeField]private Transform _deathCameraTransform;
        /// <summary>
        /// Set by SetLivingState so that Start does not revive a player who died before Start ran.
        /// </summary>
        private bool _alreadySetteddState;

        private void OnEnable()
        {
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.SubscribeTo<PlayerStatsDieEvent>(DieHandler);
        }

        private void OnDisable()
        {
            // Unsubscribe only while the shared logic still exists.
            if(SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic != null)
                SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.UnSubscribeTo<PlayerStatsDieEvent>(DieHandler);
        }

        private void Start()
        {
            GetComponents();
            if (!_alreadySetteddState)
            {
                SetLivingState(true);
            }
        }

        private void GetComponents()
        {
            _charContr = GetComponent<CharacterController>();
            _soundController = GetComponent<IslandObjectSoundController>();
            _playerStats = GetComponent<SharedLogicPlayerStats>();
        }

        private void DieHandler(PlayerStatsDieEvent eventData)
        {
            StartDeath();
        }
        
        public void DieWithDestroy(float destroyOfffset)
        {
            StartDeath();
            gameObject.GetComponent<MiniMapReceiver>().enabled = false;
            Destroy(gameObject, destroyOfffset);
        }

        public void StartDeath()
        {
            // Disabling the sound controller here makes a second death call skip the sound.
            if(_soundController && _soundController.enabled)
            {
                _soundController.enabled = false;
                _soundController.PlaySingle(SoundType.Death);
            }
            SetLivingState(false);
        }

        private void SetLivingState(bool state)
        {
            _alreadySetteddState = true;
            // Components are fetched again because this can run from the event before Start has
            // cached them.
            GetComponents();
            _charContr.enabled = state;
            if (!state)
            {
                SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.CloseAll();
                var cam = Camera.allCameras[0];
                cam.transform.SetParent(_deathCameraTransform);
                cam.transform.localPosition = Vector3.zero;
                _playerStats.HeroDie();
                
                GetComponent<FPCharacterAttacker>().enabled = false;
                GetComponent<FirstPersonControl>().enabled = false;
                SetColliders(false);
            }
        }
        
        private void SetColliders(bool isEnabled)
        {
            // The argument is includeInactive, so disabling reaches only colliders on active
            // objects while enabling would include inactive ones.
            var colliders = GetComponentsInChildren<Collider>(isEnabled);
            if (colliders != null)
            {
                foreach (var collider in colliders)
                {
                    collider.enabled = isEnabled;
                }
            }
        }
    }
}
