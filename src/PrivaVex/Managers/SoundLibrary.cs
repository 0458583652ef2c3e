/*
 * Asset that pairs clip types with audio clips for SoundManager to build its lookup from.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivaVex.Managers
{
    [CreateAssetMenu(fileName = "SoundLibrary", menuName = "SoundLibrary")]
    public class SoundLibrary : ScriptableObject
    {
        /// <summary>
        /// Duplicate clip types are allowed here; SoundManager keeps the first entry for each type.
        /// </summary>
        [SerializeField] private List<AudioData> _audioData;
        internal List<AudioData> AudioData => _audioData;
    }
    [System.Serializable]
    class AudioData
    {
        public AudioClipType ClipType;
        public AudioClip AudioClip;
    }
}
