/*
 * Inspector-edited description of one sound: its SoundType, MasterAudio group name, whether it
 * follows the emitting transform, and a delay range used for periodic playback.
 */
using System;
using UnityEngine;

namespace Core.Audio
{
    [Serializable]
    public class SoundData
    {
        [SerializeField]
        private SoundType _type;
        [SerializeField]
        private string _name;
        [SerializeField]
        private bool _playOnTransform = true;
        [SerializeField]
        private float _minDelay;
        [SerializeField]
        private float _maxDelay;

        public SoundType Type => _type;
        public string Name => _name;
        public float MinDelay => _minDelay;
        public float MaxDelay => _maxDelay;
        public bool PlayOnTransform => _playOnTransform;
        
        /// <summary>
        /// Playable only with a non-empty name and a type other than None; the audio components
        /// check this before playing.
        /// </summary>
        public bool CanPlay => !string.IsNullOrEmpty(_name) && _type != SoundType.None;
    }
}
