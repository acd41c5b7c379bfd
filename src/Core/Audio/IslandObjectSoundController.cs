/*
 * Plays MasterAudio sounds for an island object: one periodic sound started in Start, plus
 * on-demand sounds chosen by SoundType through PlaySingle. The periodic coroutine waits the
 * configured start delay once, then repeatedly waits a random time between the sound's MinDelay
 * and MaxDelay before playing it attached to this transform. OnDisable stops that loop and every
 * sound on this transform; since the loop is only started in Start, which runs once per component,
 * enabling the object again does not restart it.
 */
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;

namespace Core.Audio
{
    public class IslandObjectSoundController : MonoBehaviour, IImpactSound
    {
        [SerializeField]
        private SoundData[] _soundDatas;
        [SerializeField]
        private SoundData _periodicSound;
        [SerializeField]
        private float _periodicSoundsAfterStartDelay;

        private IEnumerator _playPeriodic;

        private void Start()
        {
            if (_periodicSound != null && _periodicSound.CanPlay)
            {
                _playPeriodic = PlayPeriodic(_periodicSound, _periodicSoundsAfterStartDelay);
                StartCoroutine(_playPeriodic);
            }
        }

        private IEnumerator PlayPeriodic(SoundData data, float afterStartDelay)
        {
            yield return new WaitForSeconds(afterStartDelay);
            while (true)
            {
                // Float Random.Range: with MinDelay 2 and MaxDelay 5 each gap is anywhere from 2
                // to 5 seconds.
                yield return new WaitForSeconds(Random.Range(data.MinDelay, data.MaxDelay));
                MasterAudio.PlaySound3DFollowTransform(data.Name, transform);
            }
        }

        private void OnDisable()
        {
            if (_playPeriodic != null)
            {
                StopCoroutine(_playPeriodic);
            }
            MasterAudio.StopAllSoundsOfTransform(transform);
        }

        public void PlaySingle(SoundType soundType)
        {
            // Every matching entry plays, so several SoundData with the same type sound together;
            // PlayOnTransform chooses between following the object and staying at its position at
            // the moment of the call.
            for (int i = 0; i != _soundDatas.Length; ++i)
            {
                SoundData data = _soundDatas[i];
                if (data.Type == soundType && data.CanPlay)
                {
                    if(data.PlayOnTransform)
                        MasterAudio.PlaySound3DFollowTransform(data.Name, transform);
                    else
                        MasterAudio.PlaySound3DAtVector3(data.Name, transform.position);
                }
            }
        }
    }
}
