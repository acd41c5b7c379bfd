/*
 * Switches a character between living and dead states. Start caches components and enables the
 * living state unless Die has already run. Die plays a death sound once, triggers a randomly
 * chosen death animation, disables control, pathfinding, avoidance and colliders, and swaps the
 * minimap icon for a death sprite. DieWithDestroy also disables the minimap entry and destroys the
 * object after a delay.
 */
using Core.Character.AI;
using Core.Audio;
using MiniMap;
using Pathfinding;
using Pathfinding.RVO;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Core.Character
{
    [RequireComponent(typeof(Animator))]
    public class DieController : MonoBehaviour, IDieController
    {
        #region EDITOR FIELDS
        [SerializeField]
        private bool _isPlayer;
        [SerializeField]
        private int _deathCount = 6;
        #endregion

        #region PRIVATE FIELDS
        Animator _anim;
        CharacterController _charContr;
        Rigidbody[] _rigidBodyes;
        IslandObjectSoundController _soundController;
        AIPath _agent;
        RVOController _rVOController;

        /// <summary>
        /// Set by SetLivingState so that Start doesn't revive a character that died before Start
        /// ran.
        /// </summary>
        bool _alreadySetteddState = false;
        #endregion

        void GetComponents()
        {
            _rVOController = GetComponent<RVOController>();
            _agent = GetComponent<AIPath>();
            _anim = GetComponent<Animator>();
            _charContr = GetComponent<CharacterController>();
            _rigidBodyes = GetComponentsInChildren<Rigidbody>();
            _soundController = GetComponent<IslandObjectSoundController>();
        }

        private void Start()
        {
            GetComponents();

            if (!_alreadySetteddState)
                SetLivingState(true);
        }

        public void Die()
        {
            if (_soundController && _soundController.enabled)
            {
                // The sound controller is disabled before the death sound plays, so a second Die
                // doesn't play it again.
                _soundController.enabled = false;
                _soundController.PlaySingle(SoundType.Death);
            }

            SetLivingState(false);

            var mmap = gameObject.GetComponent<MiniMapReceiver>();
            mmap._mapUnit._sprite = MiniMapReceiver.GetMiniMapSprite("enemy-death");
            mmap._mapUnit._isLockRotation = true;
            mmap.Reset();
        }

        public void DieWithDestroy(float destroyOfffset)
        {
            Die();
            var miniMapReciever = gameObject.GetComponent<MiniMapReceiver>();
            miniMapReciever.enabled = false;
            // destroyOfffset is the delay in seconds before the whole GameObject is destroyed.
            Destroy(gameObject, destroyOfffset);
        }

        /// <summary>
        /// Is alive
        /// </summary>
        /// <param name="state"></param>
        private void SetLivingState(bool state)
        {
            _alreadySetteddState = true;
            // Components are fetched again because Die can be called before Start has cached them.
            GetComponents();
            if (_charContr != null)
                _charContr.enabled = state;

            if (!state)
            {
                // The integer Random.Range excludes its maximum, so with _deathCount 6 DeathType
                // falls between 0 and 5.
                _anim.SetInteger(AnimatorHashes.DeathType, Random.Range(0, _deathCount));
                _anim.SetTrigger(AnimatorHashes.Death);
                // Dying requires CharacterAttacker and CharacterMover components on the same
                // object.
                GetComponent<CharacterAttacker>().enabled = false;
                GetComponent<CharacterMover>().enabled = false;
                SetColliders(false);
            }

            if (_agent)
            {
                _agent.enabled = state;
            }

            if (_rVOController)
            {
                _rVOController.enabled = state;
            }
            
            // HumanoidInput takes precedence; HumanoidTutorInput is used only when HumanoidInput
            // is absent, and in that case it must exist.
            var input = GetComponent<HumanoidInput>();

            if (input != null)
            {
                input.enabled = state;
                return;
            }
            GetComponent<HumanoidTutorInput>().enabled = state;
        }

        void SetColliders(bool isEnabled)
        {
            // includeInactive follows isEnabled, so disabling reaches only active colliders.
            var colliders = GetComponentsInChildren<Collider>(isEnabled);
            if (colliders != null)
                foreach (Collider collider in colliders)
                    collider.enabled = isEnabled;
        }
    }
}
