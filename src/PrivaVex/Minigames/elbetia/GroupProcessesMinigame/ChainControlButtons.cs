/*
 * Pairs one answer button with a create button and a delete button, both hidden on Awake. Each
 * Show call reveals its button and attaches the caller's click handler. Each Hide call removes
 * every listener before hiding, so handlers from earlier shows do not build up. The delete button
 * also hides itself after it is clicked.
 */
using PrivaVex.Minigames.QuizBase;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PrivaVex.Minigames.elbetia.GroupProcessesMinigame
{
    public class ChainControlButtons : MonoBehaviour
    {
        [SerializeField] private AnswerButton _answerButton;
        [SerializeField] private Button _createButton;
        [SerializeField] private Button _deleteButton;
        
        
        /// <summary>
        /// Lets the minigame find the control that belongs to a given answer button.
        /// </summary>
        public AnswerButton AnswerButton => _answerButton;
        
        private void Awake()
        {
            _createButton.gameObject.SetActive(false);
            _deleteButton.gameObject.SetActive(false);
        }

        public void ShowCreateButton(UnityAction onClick)
        {
            _createButton.gameObject.SetActive(true);
            _createButton.onClick.AddListener(onClick);
        }

        public void HideCreateButton()
        {
            _createButton.onClick.RemoveAllListeners();
            _createButton.gameObject.SetActive(false);
        }

        public void ShowDeleteButton(UnityAction onClick)
        {
            _deleteButton.gameObject.SetActive(true);
            _deleteButton.onClick.AddListener(onClick);
            // Added after the caller's handler, so the caller's action runs first and then the
            // button clears its listeners and hides.
            _deleteButton.onClick.AddListener(HideDeleteButton);
        }

        public void HideDeleteButton()
        {
            _deleteButton.onClick.RemoveAllListeners();
            _deleteButton.gameObject.SetActive(false);
        }
    }
}
