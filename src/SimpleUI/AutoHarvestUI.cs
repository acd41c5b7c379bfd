/*
 * Lets the player switch a PlayerAutoHarvester on the tagged Player object on and off with the
 * custom "AutoHarvest" button, and spins an image while it is enabled. When the component is
 * enabled, a coroutine searches each frame until it finds the harvester. Until then, Update does
 * no toggling or spinning. An ad icon is shown whenever the saved "AutoHarvesterAI" preference is
 * 2 or more, and this is rechecked every frame.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Character.InputSpace;
using CustomInput;
using DarkTonic.MasterAudio;
using UnityEngine;

namespace SimpleUI
{
    public class AutoHarvestUI : MonoBehaviour
    {
        [SerializeField] 
        private Transform _rotationImage;
        [SerializeField] 
        private float _rotationSpeed = 3f;

        [SerializeField] private GameObject AdIcon;
        
        PlayerAutoHarvester _playerHarvester;

        private void OnEnable()
        {
            StartCoroutine(Init());
        }
        
        void Start()
        {
            
        }

        /// <summary>
        /// The coroutine yields before its first search, so the first lookup happens one frame
        /// after OnEnable. If no player ever appears, it keeps polling every frame.
        /// </summary>
        IEnumerator Init()
        {
            while (_playerHarvester == null)
            {
                yield return null;
                GameObject player = GameObject.FindGameObjectWithTag("Player");
                if (player != null) {
                    // Passing true includes inactive children, so a harvester on a disabled object
                    // is still found.
                    _playerHarvester = player.GetComponentInChildren<PlayerAutoHarvester>(true);
                }


                if (PlayerPrefs.GetInt("AutoHarvesterAI") >= 2)
                {
                    AdIcon.SetActive(true);
                }
                else
                {
                    AdIcon.SetActive(false);
                }
            }
        }
        void Update()
        {
            if (_playerHarvester != null)
            {
                if (CustomButton.AllButtons["AutoHarvest"].GetButtonUp())
                {
                    // In Unity, a disabled component stops receiving its own Update calls, so
                    // flipping this flag pauses or resumes harvesting.
                    _playerHarvester.enabled = !_playerHarvester.enabled;
                    if (PlayerPrefs.GetInt("AutoHarvesterAI") >= 2)
                    {
                        AdIcon.SetActive(true);
                    }
                    else
                    {
                        AdIcon.SetActive(false);
                    }
                    
                }

                if (_playerHarvester.enabled)
                {
                    // Spins about the Z axis at _rotationSpeed degrees per second; with 3 at 60
                    // fps, each frame adds 0.05 degrees.
                    _rotationImage.localRotation *=
                        Quaternion.Euler(Vector3.forward * _rotationSpeed * Time.deltaTime);
                }
            }
            
                
            // GetInt returns 0 for a missing key, so the icon stays hidden until the preference is
            // set to 2 or more.
            if (PlayerPrefs.GetInt("AutoHarvesterAI") >= 2)
            {
                AdIcon.SetActive(true);
            }
            else
            {
                AdIcon.SetActive(false);
            }
        }
    }
}
