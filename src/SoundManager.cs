using System;
using System.Collections.Generic;
using UnityEngine;

namespace CasinoGames
{
    /// <summary>
    /// Plays the game's sounds. Each SoundTypes value has its own AudioSource, so one sound can be
    /// stopped without cutting the others, and drawn numbers are announced on one more source.
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
        public static SoundManager instance;

        [Serializable]
        public class SoundData
        {
            public SoundTypes soundType;
            public AudioClip clip;
        }

        public List<SoundData> sounds;
        public AudioClip[] numberClips;

        private readonly Dictionary<SoundTypes, AudioSource> _sources = new Dictionary<SoundTypes, AudioSource>();
        private AudioSource _numberSource;
        private bool _isAudioOn = true;

        private void Awake()
        {
            instance = this;
            foreach (SoundTypes soundType in Enum.GetValues(typeof(SoundTypes)))
            {
                _sources[soundType] = CreateSource();
            }
            _numberSource = CreateSource();
        }

        private AudioSource CreateSource()
        {
            AudioSource source = gameObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.loop = false;
            return source;
        }

        public void PlaySound(SoundTypes soundType)
        {
            if (!_isAudioOn)
            {
                return;
            }
            AudioClip clip = GetClip(soundType);
            if (clip != null)
            {
                AudioSource source = _sources[soundType];
                source.clip = clip;
                source.Play();
            }
        }

        public void StopSound(SoundTypes soundType)
        {
            _sources[soundType].Stop();
        }

        /// <summary>
        /// Announces a drawn number with its clip (numberClips[number]); numbers without a clip
        /// are skipped.
        /// </summary>
        public void PlayNumberSound(int number)
        {
            if (!_isAudioOn || numberClips == null || number < 0 || number >= numberClips.Length || numberClips[number] == null)
            {
                return;
            }
            _numberSource.clip = numberClips[number];
            _numberSource.Play();
        }

        /// <summary>
        /// Sound off stops whatever plays and keeps every later sound silent until it is on again.
        /// </summary>
        public void ToggleAudio(bool isOn)
        {
            _isAudioOn = isOn;
            if (!isOn)
            {
                StopAll();
            }
        }

        /// <summary>
        /// Stops a sound still playing so it does not carry into the next scene.
        /// </summary>
        public void AvoidOnceAudio()
        {
            StopAll();
        }

        private void StopAll()
        {
            foreach (AudioSource source in _sources.Values)
            {
                source.Stop();
            }
            _numberSource.Stop();
        }

        private AudioClip GetClip(SoundTypes soundType)
        {
            if (sounds == null)
            {
                return null;
            }
            for (int i = 0; i < sounds.Count; i++)
            {
                if (sounds[i] != null && sounds[i].soundType == soundType)
                {
                    return sounds[i].clip;
                }
            }
            return null;
        }
    }
}
