/*
 * Plays one-shot effects by AudioClipType and fades music and effect volumes with DOTween. Init
 * records the inspector volumes as the "on" levels and builds a type-to-clip map from the
 * SoundLibrary. SetVolumeState fades both sources between those levels and zero.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace PrivaVex.Managers
{
    public class SoundManager : ManagerCL
    {
        [SerializeField] private AudioSource _source;
        [SerializeField] private AudioSource _effectsSource;
        [SerializeField] private SoundLibrary _soundLibrary;
        
        public bool IsMusicOn { get; private set; }

        private Dictionary<AudioClipType, AudioClip> _clipsMap = new Dictionary<AudioClipType, AudioClip>();
        /// <summary>
        /// Inspector volumes captured in Init; turning sound back on fades to these levels, not to
        /// full volume.
        /// </summary>
        private float _startMusicVolume;
        private float _startEffectsVolume;

        public override IEnumerator Init(CoreCL core)
        {
            yield return base.Init(core);

            _startMusicVolume = _source.volume;
            _startEffectsVolume = _effectsSource.volume;
            IsMusicOn = true;

            foreach (var audioData in _soundLibrary.AudioData)
            {
                // The first library entry for a clip type wins; later duplicates are ignored.
                if (!_clipsMap.ContainsKey(audioData.ClipType))
                {
                    _clipsMap[audioData.ClipType] = audioData.AudioClip;
                }
            }
        }

        public void SetVolumeState(bool state)
        {
            IsMusicOn = state;
            
            // Off fades to 0. For example, with a start volume of 0.6, on fades back to 0.6.
            var musicVolume = state ? _startMusicVolume : 0;
            
            ChangeVolumeSmooth(_source, musicVolume);
            
            var effectsVolume = state ? _startEffectsVolume : 0;
            ChangeVolumeSmooth(_effectsSource, effectsVolume);
        }

        public void PlaySound(AudioClipType clipType)
        {
            // An unregistered type logs an error and plays nothing instead of throwing.
            if (!_clipsMap.ContainsKey(clipType))
            {
                Debug.LogError($"There is no audio clip registered for {clipType}");
                return;
            }
            
            _effectsSource.PlayOneShot(_clipsMap[clipType]);
        }

        private void ChangeVolumeSmooth(AudioSource audioSource, float volume, float time = .3f)
        {
            // Starts a DOTween fade from the current volume to the target over 0.3 seconds by
            // default.
            audioSource.DOFade(volume,time);
        }
    }
}
