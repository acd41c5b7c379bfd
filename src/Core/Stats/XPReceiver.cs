/*
 * Finds the player's SharedLogicXP by polling once a second for the object tagged Player,
 * beginning after the first one-second wait.
 */
using System.Collections;
using ConcreteSharedLogic.Modules;
using UnityEngine;

namespace Core.Stats
{
    public class XPReceiver : MonoBehaviour
    {
        [SerializeField] private XPReason _experienceReason;
        
        private SharedLogicXP  _sharedLogicXP;


        IEnumerator Start()
        {
            // Keeps looping if the Player object exists but has no SharedLogicXP.
            while (_sharedLogicXP == null)
            {
                yield return new WaitForSeconds(1f);
                var player = GameObject.FindGameObjectWithTag("Player");
                if (player != null)
                {
                    _sharedLogicXP = player.GetComponent<SharedLogicXP>();
                }
            }
        }
    }
}
