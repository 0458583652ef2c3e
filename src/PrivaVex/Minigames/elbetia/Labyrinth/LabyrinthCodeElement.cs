/*
 * Represents one command in a reorderable code list: a direction and a step count between 1 and a
 * maximum. Init wires the step and delete buttons and shows the command as text or, in junior
 * mode, as the matching CommandImage. Step changes and deletion are announced through the two
 * events. The highlight, error, disabled and default methods set the element's visual state, and
 * GetCurrentData returns its MoveData.
 */
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace PrivaVex.Minigames.elbetia.Labyrinth
{
    using Direction = global::Direction;

    public class LabyrinthCodeElement : ReorderableListElement
    {
        [SerializeField] 
        private TextMeshProUGUI _commandText;
        [SerializeField]
        private TextMeshProUGUI stepsText;
        
        [SerializeField]
        private Button increaseAmount;
        [SerializeField]
        private Button deleteButton;
        
        [SerializeField]
        private CanvasGroup _thisCanvasGroup;
        [SerializeField] private Image _activeImage;
        [SerializeField] private Image _errorImage;

        /// <summary>
        /// Holds the running highlight fade, so it can be killed before a new highlight starts.
        /// </summary>
        private Tween _tween;

        public event Action<LabyrinthCodeElement> OnCodeElementDeleted;
        public event Action<LabyrinthCodeElement> OnCodeElementStepsChanged; 

        public bool isDone;
        private int _maxSteps;
        
        [SerializeField] 
        private System.Collections.Generic.List<CommandImage> _commandImages = new();
        
        private MoveData _data;

        /// <summary>
        /// Serializable so LabyrinthData can list expected moves in the inspector.
        /// </summary>
        [System.Serializable]
        public struct MoveData
        {
            public Direction dir;
            public int stepsAmount;
        }

        /// <summary>
        /// Steps start at 1. _maxSteps must be set before GetAmountText is called, because that
        /// method wraps using it.
        /// </summary>
        public void Init(Direction dir, int maxSteps, bool isJunior)
        {
            increaseAmount.onClick.AddListener(ClickIncreaseButton);
            deleteButton.onClick.AddListener(DeleteElementButton);
            _thisCanvasGroup.alpha = 1f;
            SetCommand(dir, isJunior);
            
            _data.dir = dir;
            _data.stepsAmount = 1;
            _maxSteps = maxSteps;
            stepsText.text = GetAmountText(_data.stepsAmount);
        }

        private void SetCommand(Direction dir, bool isJunior)
        {
            // Junior mode hides the text and turns on the CommandImage whose direction matches, if
            // there is one.
            if (isJunior)
            {
                _commandText.gameObject.SetActive(false);

                var image = _commandImages.Find(x => x.Direction.Equals(dir));
                
                image?.gameObject.SetActive(true);
            }
            else
            {
                _commandText.text = dir.ToText();
                
                // A Do command hides the step counter's container, so its steps cannot be changed
                // with the button.
                if (dir.Equals(Direction.Do))
                    increaseAmount.transform.parent.gameObject.SetActive(false);
            }
        }

        public void SetStepsCountManual(int count)
        {
            // Clamped to 1.._maxSteps; with a maximum of 9, 0 becomes 1 and 12 becomes 9.
            // Listeners are notified even if the value did not change.
            _data.stepsAmount = Mathf.Clamp(count, 1, _maxSteps);
            stepsText.text = GetAmountText(_data.stepsAmount);
            
            OnCodeElementStepsChanged?.Invoke(this);
        }
        
        public void HighlightCurrentElement(bool fadeout = false)
        {
            // Shows the highlight at full opacity, then with fadeout fades it out over 1 s. Killing
            // the old tween first keeps two fades from fighting.
            var alphaColor = _activeImage.color;
            alphaColor.a = 1f;
            
            _activeImage.color = alphaColor;

            _tween?.Kill();
            if (fadeout)
            {
                _tween = _activeImage.DOFade(0f, 1f).SetEase(Ease.InQuad);
            }

            _activeImage.enabled = true;
            _errorImage.enabled = false;
            _thisCanvasGroup.alpha = 1f;
        }

        public void ErrorCurrentElement()
        {
            // Swaps the highlight for the error mark and leaves the opacity unchanged.
            _activeImage.enabled = false;
            _errorImage.enabled = true;
        }

        public void DisableCurrentElement()
        {
            _activeImage.enabled = false;
            _errorImage.enabled = false;
            // Dims the element to half opacity with neither marker shown.
            _thisCanvasGroup.alpha = 0.5f;
        }

        public void DefaultCurrentElement()
        {
            _activeImage.enabled = false;
            _errorImage.enabled = false;
            _thisCanvasGroup.alpha = 1f;
            // Also clears isDone, returning the element to its starting state.
            isDone = false;
        }

        public MoveData GetCurrentData()
        {
            // MoveData is a struct, so callers get a copy.
            return _data;
        }

        private void ClickIncreaseButton()
        {
            // Cycles through 1.._maxSteps; with a maximum of 3, clicks go 1, 2, 3, 1.
            if (_data.stepsAmount < _maxSteps)
            {
                _data.stepsAmount++;
            } else
            {
                _data.stepsAmount = 1;
            }

            stepsText.text = GetAmountText(_data.stepsAmount);
            
            OnCodeElementStepsChanged?.Invoke(this);
        }

        private void DeleteElementButton()
        {
            // Listeners are notified first, while the element is still intact.
            OnCodeElementDeleted?.Invoke(this);
            Destroy(gameObject);
        }

        /// <summary>
        /// Builds the scrolling wheel label with the next value, then the current one in bold, then
        /// the previous one. Wrapping follows 1.._maxSteps, as the counter does. For example, 1 with
        /// a maximum of 9 gives "2,-,1,-,9".
        /// </summary>
        private string GetAmountText(int currentSteps)
        {
            int prev = currentSteps - 1;
            int next = currentSteps + 1;
            
            if (prev < 1)
                prev = _maxSteps;

            if (next > _maxSteps)
                next = 1;

            return next + "\n" +
                   "-" + "\n" +
                   "<b>" + currentSteps + "</b>" + "\n" +
                   "-" + "\n" +
                   prev;
        }
    }
}
