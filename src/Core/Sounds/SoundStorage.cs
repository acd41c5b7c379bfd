/*
 * Plays its configured clip at its own position or at a given one, building and executing a new
 * CmdPlaySound on each call with the one-shot and stereo options.
 */
using Core.Commands;
using UnityEngine;

namespace Core.Sounds 
{
    public class SoundStorage : MonoBehaviour, ISoundable {
        [SerializeField] private AudioClip _audioClip;
        [SerializeField] private bool _isOneShot = true;
        [SerializeField] private bool _isStereo = false;

        public void PlaySound() {
            PlaySound(transform.position);
        }

        public void PlaySound(Vector3 position) {
            CmdPlaySound.Get(position, _audioClip, _isOneShot, false, true, _isStereo).Execute();
        }
    }
}
