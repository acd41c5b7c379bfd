/*
 * Handles the death of a hostile animal. Die plays the death sound once, stops RVO avoidance,
 * pathing and UnSafetyInput, and fires the IsDeath trigger. It also swaps the minimap icon to the
 * enemy death sprite with rotation locked and disables the colliders. DieWithDestroy also hides
 * the marker and destroys the object after the given seconds.
 */
using Core.Audio;
using MiniMap;
using Pathfinding;
using Pathfinding.RVO;
using UnityEngine;
using Core.Character.AI;

namespace Core.Character
{
    public class UnsafetyAnimalDieContorller : MonoBehaviour, IDieController
    {
        /// <summary>
        /// Cached in Start and may be null, which Die checks before using it.
        /// </summary>
        private IslandObjectSoundController _soundController;

        private void Start()
        {
            _soundController = GetComponent<IslandObjectSoundController>();
        }

        public void Die()
        {
            // The sound plays only while the controller is enabled, and the controller is disabled
            // right after, so a second Die call stays silent.
            if (_soundController && _soundController.enabled)
            {
                _soundController.PlaySingle(SoundType.Death);
                _soundController.enabled = false;
            }

            RVOController rvoController = GetComponent<RVOController>();
            if (rvoController != null)
                rvoController.enabled = false;

            GetComponent<Animator>().SetTrigger("IsDeath");
            gameObject.GetComponent<AIPath>().enabled = false;
            gameObject.GetComponent<UnSafetyInput>().enabled = false;

            MiniMapReceiver _minimapMarker = gameObject.GetComponent<MiniMapReceiver>();
            _minimapMarker._mapUnit._sprite = MiniMapReceiver.GetMiniMapSprite("enemy-death");
            _minimapMarker._mapUnit._isLockRotation = true;
            _minimapMarker.Reset();

            SetColliders(false);
        }

        public void DieWithDestroy(float destroyOfffset)
        {
            Die();
            gameObject.GetComponent<MiniMapReceiver>().enabled = false;
            Destroy(gameObject, destroyOfffset);
        }
        
        private void SetColliders(bool isEnabled)
        {
            // With false, only colliders on active objects are gathered.
            Collider[] cols = GetComponentsInChildren<Collider>(isEnabled);

            if (cols != null)
            {
                foreach (Collider item in cols)
                {
                    item.enabled = isEnabled;
                }
            }
        }
    }
}
