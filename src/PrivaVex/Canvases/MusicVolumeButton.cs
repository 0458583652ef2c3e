/*
 * Toggles music. Each press flips SoundManager's music state, and the button image is dimmed to
 * _disableAlpha while music is off and kept at full alpha while it is on. The manager is fetched
 * and the look set in Start, together with the click listener.
 */
using PrivaVex.Managers;
using UnityEngine;
using UnityEngine.UI;
#pragma warning disable CS0649
#pragma warning disable CS0169

namespace PrivaVex.Canvases
{
    public class MusicVolumeButton : MonoBehaviour
    {
        [SerializeField]
        private Button _button;
        [SerializeField, Range(0f, 1f)]
        private float _disableAlpha;
        [SerializeField]
        private Image _buttonImage;

        private SoundManager _soundManager;
        
        private void Start()
        {
            _button.onClick.AddListener(OnButtonPressed);
            _soundManager = (SoundManager)CoreCL.Instance.GetManager(typeof(SoundManager));
            UpdateVisualState();
        }
        private void OnDestroy()
        {
            // RemoveAllListeners clears the runtime listener added in Start; listeners assigned in
            // the inspector are not affected.
            _button.onClick.RemoveAllListeners();
        }
        private void OnButtonPressed()
        {
            var newState = !_soundManager.IsMusicOn;
            _soundManager.SetVolumeState(newState);
            UpdateVisualState();
        }
        private void UpdateVisualState()
        {
            // Refreshed at Start and on each press.
            var newAlpha = _soundManager.IsMusicOn ? 1f : _disableAlpha;
            var currentColor = _buttonImage.color;
            // Only the alpha changes; the image keeps its colour channels.
            currentColor.a = newAlpha;
            _buttonImage.color = currentColor;
        }
    }
}
