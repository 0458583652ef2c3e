/*
 * Plays the inspector-chosen clip type through SoundManager. The manager is looked up on the first
 * PlaySound call and cached for later calls.
 */
using UnityEngine;

namespace PrivaVex.Managers
{
    public class PlaySoundComponent : MonoBehaviour
    {
        [SerializeField] private AudioClipType _clipType;
        
        private SoundManager _soundManager;

        public void PlaySound()
        {
            if (_soundManager == null)
            {
                _soundManager = (SoundManager)CoreCL.Instance.GetManager(typeof(SoundManager));
            }
            
            _soundManager.PlaySound(_clipType);
        }
    }
}
