using System.Collections.Generic;
using PrivaVex.Canvases;
using PrivaVex.Data;
using PrivaVex.Managers;
using UnityEngine;

namespace PrivaVex.Gameplay
{
    /// <summary>
    /// Keeps one Character per CharacterData and places the speaker of a dialog line: on its
    /// location when it stands there, otherwise as a UI character at the dialog positions.
    /// </summary>
    public class CharactersController : MonoBehaviour
    {
        internal static CharactersController Instance { get; private set; }

        private readonly Dictionary<CharacterData, Character> _characters = new Dictionary<CharacterData, Character>();
        private DialogCanvas _dialogCanvas;

        private void Awake()
        {
            Instance = this;
        }

        internal void Init()
        {
            var mainCanvasManager = (MainCanvasManager)CoreCL.Instance.GetManager(typeof(MainCanvasManager));
            _dialogCanvas = (DialogCanvas)mainCanvasManager.GetCanvas(typeof(DialogCanvas));
        }

        /// <summary>
        /// Creates the character on first use, as a child of this object.
        /// </summary>
        internal Character GetCharacter(CharacterData data)
        {
            if (!_characters.TryGetValue(data, out var character))
            {
                character = new GameObject(data.ObjectName).AddComponent<Character>();
                character.transform.SetParent(transform, false);
                character.Init(data);
                _characters[data] = character;
            }

            return character;
        }

        /// <summary>
        /// Returns false for a character standing on the location: it is highlighted there and the
        /// scene is left to zoom on it.
        /// </summary>
        internal bool ControlCharacter(DialogData data)
        {
            var character = GetCharacter(data.CharacterData);
            if (character.IsLocationCharacterActive)
            {
                foreach (var other in _characters.Values)
                    if (other != character)
                        other.ReturnLocationCharacterToDefault();
                character.ShowLocationCharacter(data);
                return false;
            }

            var positions = _dialogCanvas.GetDialogPositions(data.pos);
            character.ShowUiCharacter(data, positions[0], positions[1]);
            return true;
        }

        internal void ReturnLocationCharactersToDefault()
        {
            foreach (var character in _characters.Values) character.ReturnLocationCharacterToDefault();
        }

        internal void DisableAllUiCharacters()
        {
            foreach (var character in _characters.Values) character.DisableUiCharacter();
        }

        internal void HideAllLocationCharacters()
        {
            foreach (var character in _characters.Values) character.HideLocationCharacter();
        }
    }
}
