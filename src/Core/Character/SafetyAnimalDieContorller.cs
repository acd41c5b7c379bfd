/*
 * Handles the death of a non-hostile animal. Die stops its RVO avoidance, pathing, SafetyInput and
 * sound controller, and fires the IsDeath animator trigger. It also swaps the minimap icon to the
 * neutral death sprite with rotation locked and disables the colliders. DieWithDestroy also hides
 * the minimap marker and destroys the object after a delay.
 */
using Core.Audio;
using MiniMap;
using Pathfinding;
using Pathfinding.RVO;
using UnityEngine;
using Core.Character.AI;

namespace Core.Character
{
    public class SafetyAnimalDieContorller : MonoBehaviour, IDieController
    {
        public void Die()
        {
            RVOController rvoController = GetComponent<RVOController>();
            if (rvoController != null)
                rvoController.enabled = false;

            gameObject.GetComponent<AIPath>().enabled = false;
            gameObject.GetComponent<Animator>().SetTrigger("IsDeath");
            gameObject.GetComponent<SafetyInput>().enabled = false;

            MiniMapReceiver _minimapMarker = gameObject.GetComponent<MiniMapReceiver>();
            _minimapMarker._mapUnit._sprite = MiniMapReceiver.GetMiniMapSprite("neutral-death");
            _minimapMarker._mapUnit._isLockRotation = true;
            _minimapMarker.Reset();

            SetColliders(false);
            GetComponent<IslandObjectSoundController>().enabled = false;
        }

        /// <summary>
        /// destroyOfffset is the delay in seconds passed to Destroy.
        /// </summary>
        public void DieWithDestroy(float destroyOfffset)
        {
            Die();
            gameObject.GetComponent<MiniMapReceiver>().enabled = false;
            Destroy(gameObject, destroyOfffset);
        }
        
        private void SetColliders(bool isEnabled)
        {
            // With false, GetComponentsInChildren collects colliders on active objects only.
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
