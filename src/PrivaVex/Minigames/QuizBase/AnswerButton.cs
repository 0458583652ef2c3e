/*
 * Drives a quiz answer button: it shows its text, reports clicks through OnClick, and animates
 * selection, right or wrong feedback and removal with DOTween. Init must be called first, since it
 * records the background colour that UnSelect restores, sets the text, wires the click listener
 * and shrinks the correction symbols to zero. The frame colour tweens are held in _colorTween and
 * _checkCorrectionSeq, and the symbol pop in _correctionTween. Each is killed before a new one of
 * its kind starts. DestroyWithDelay disables and unhooks the button, then after the delay spawns a
 * particle and destroys the object.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static DG.Tweening.DOTweenModuleUI;
using static DG.Tweening.ShortcutExtensions;

namespace PrivaVex.Minigames.QuizBase
{
    public class AnswerButton : MonoBehaviour
    {
        [SerializeField] private Color _selectedColor = Color.green;
        [SerializeField] private Color _rightColor = Color.green;
        [SerializeField] private Color _wrongColor = Color.red;

        [SerializeField] private Image _buttonBackImage;
        [SerializeField] private Image _frame;
        /// <summary>
        /// The frame colour for the unselected state, which UnSelect and the right or wrong
        /// sequences fade back to.
        /// </summary>
        [SerializeField] private Color _hidedColor;
        [SerializeField] private Button _button;
        [SerializeField] private TMP_Text _buttonText;

        [SerializeField] private GameObject _destroyParticle;
        [SerializeField] private GameObject _greenParticle;
        [SerializeField] private GameObject _redParticle;

        [SerializeField] private Transform _leftNode;
        [SerializeField] private Transform _rightNode;

        [SerializeField] private Image _rightImage;
        [SerializeField] private Image _wrongImage;

        private TweenerCore<Color, Color, ColorOptions> _colorTween;
        private TweenerCore<Vector3, Vector3, VectorOptions> _correctionTween;

        private Sequence _onPressSeq;
        private Sequence _checkCorrectionSeq;

        private bool _isSelected;

        /// <summary>
        /// Captured in Init and restored by UnSelect unless saveButtonColor is true.
        /// </summary>
        private Color _startButtonColor;
        /// <summary>
        /// Lets HideCorrectionSymbol skip the reset when no symbol was shown.
        /// </summary>
        private bool _correctionShowed;

        public Transform LeftNode => _leftNode;
        public Transform RightNode => _rightNode;

        public bool IsSelected => _isSelected;
        public bool IsActive => _button.interactable;
        public string AnswerText { get; private set; }

        public event Action<AnswerButton> OnClick;

        public void Init(string answer = null)
        {
            _startButtonColor = _buttonBackImage.color;

            // With no argument, the label's existing text becomes the answer. AnswerGroupHolder
            // relies on this for scene buttons and matches right answers against AnswerText.
            AnswerText = answer == null ? _buttonText.text : answer;
            _buttonText.text = AnswerText;
            // Each call adds another listener, so Init is meant to be called once per button.
            _button.onClick.AddListener(OnPressed);

            if (_rightImage != null) _rightImage.transform.localScale = Vector3.zero;
            if (_wrongImage != null) _wrongImage.transform.localScale = Vector3.zero;
        }

        public void SetActiveState(bool isActive)
        {
            _button.interactable = isActive;
        }

        public void Show()
        {
            // The pop-in only shows if the scale was set below one beforehand. OutBack overshoots
            // slightly before settling at 1.
            transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).SetLink(gameObject);
            _button.interactable = true;
        }
        public void Select(Color color = default(Color))
        {
            _isSelected = true;
            _colorTween?.Kill();
            // Only the frame takes the selected colour, and the background changes only when a
            // non-default colour is passed.
            _colorTween = _frame.DOColor(_selectedColor, 0.5f).SetEase(Ease.OutBack).SetLink(_frame.gameObject);

            if (color != default(Color))
                _buttonBackImage.color = color;
        }
        public void UnSelect(bool saveButtonColor = false)
        {
            _isSelected = false;

            _colorTween?.Kill();
            // Also stops a running right or wrong sequence so its delayed fade cannot recolour the
            // frame after the unselect.
            _checkCorrectionSeq?.Kill();

            if (!saveButtonColor)
                _buttonBackImage.color = _startButtonColor;

            _colorTween = _frame.DOColor(_hidedColor, 0.2f).SetEase(Ease.InBack).SetLink(_frame.gameObject);

            HideCorrectionSymbol();
        }

        public void HideCorrectionSymbol()
        {
            if (_correctionShowed)
            {
                _correctionTween?.Kill();
                _rightImage.transform.localScale = Vector3.zero;
                _wrongImage.transform.localScale = Vector3.zero;
                _correctionShowed = false;
            }
        }
        public void ShowButtonIsRight(bool fadeOutAfterAnimation = true)
        {
            _checkCorrectionSeq?.Kill();

            // The frame turns the right colour over 0.5 s. With fadeOutAfterAnimation it then
            // holds 1 s and fades back to _hidedColor over 0.5 s, 2 s in total.
            _checkCorrectionSeq = DOTween.Sequence().Append(_frame.DOColor(_rightColor, 0.5f)).SetLink(_frame.gameObject);

            if (fadeOutAfterAnimation)
                _checkCorrectionSeq.AppendInterval(1).Append(_frame.DOColor(_hidedColor, 0.5f));
        }
        public void ShowCorrectionSymbol(bool isCorrect)
        {
            _correctionTween?.Kill();
            // The other symbol snaps to zero at once, so at most one of right or wrong is shown.
            var img = isCorrect ? _rightImage : _wrongImage;
            (isCorrect ? _wrongImage : _rightImage).transform.localScale = Vector3.zero;

            _correctionTween = img.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).SetLink(img.gameObject);
            _correctionShowed = true;
        }
        public void ShowButtonIsWrong(bool fadeOutAfterAnimation = true)
        {
            _checkCorrectionSeq?.Kill();

            _checkCorrectionSeq = DOTween.Sequence().Append(_frame.DOColor(_wrongColor, 0.5f)).SetLink(_frame.gameObject);

            if (fadeOutAfterAnimation)
                _checkCorrectionSeq.AppendInterval(1).Append(_frame.DOColor(_hidedColor, 0.5f));
        }
        private void OnPressed()
        {
            // Killing the previous bounce lets rapid clicks restart it: the scale grows to 1.1
            // over 0.1 s, then returns to 1 over 0.3 s.
            _onPressSeq?.Kill();
            OnClick?.Invoke(this);

            _onPressSeq = DOTween.Sequence().Append(transform.DOScale(Vector3.one * 1.1f, 0.1f)).Append(transform.DOScale(Vector3.one, 0.3f)).SetLink(gameObject);
        }

        private void Hide()
        {
            _button.interactable = false;
            // With all listeners removed, OnClick no longer fires even if SetActiveState turns the
            // button back on.
            _button.onClick.RemoveAllListeners();
        }
        public void DestroyWithDelay(float delay, bool? isCorrect = null)
        {
            Hide();
            StartCoroutine(DestroyRoutine(delay, isCorrect));
        }

        private IEnumerator DestroyRoutine(float delay, bool? isCorrect)
        {
            // Since StartCoroutine runs up to the first yield, a zero delay spawns the particle
            // and calls Destroy inside DestroyWithDelay itself.
            if (delay != 0)
                yield return new WaitForSeconds(delay);

            // A null isCorrect picks the neutral destroy particle, true picks green and false
            // picks red.
            GameObject particle = isCorrect.HasValue ? (isCorrect.Value ? _greenParticle : _redParticle) : _destroyParticle;

            if (particle != null)
            {
                Debug.Log($"IsCorrect: {isCorrect}. Spawn {particle.name}");
                // Parented to this object's parent rather than to it, so the particle outlives the
                // destroyed button.
                Instantiate(particle, transform.position, Quaternion.identity, transform.parent);
            }
            Destroy(this.gameObject);
        }
    }
}
