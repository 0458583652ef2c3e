/*
 * Button in the debug block list that shows a block name and raises OnBlockButtonPressed with that
 * name when clicked. Init must be called to set the name; until then the event carries null.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaVex.Managers
{
    public class StartBlockButton : MonoBehaviour
    {
        [SerializeField] private Button _button;
        [SerializeField] private TMP_Text _buttonText;
        
        private string _blockName;
        
        public event Action<string> OnBlockButtonPressed;

        public void Init(string name)
        {
            _blockName = name;
            _buttonText.text = _blockName;
        }

        private void Awake() => _button.onClick.AddListener(OnClick);

        /// <summary>
        /// Clears every click listener on the button, including the one Awake added.
        /// </summary>
        private void OnDestroy() => _button.onClick.RemoveAllListeners();

        private void OnClick() => OnBlockButtonPressed?.Invoke(_blockName);
    }
}
