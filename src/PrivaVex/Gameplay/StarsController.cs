/*
 * Tracks a score of three, two or one stars against a slider. InitSlider fills the slider first.
 * Each LosePoints call then lowers it, animated when the object is active, and plays a star's
 * disappear animation when the rounded value falls to 2 or to 1. GetScore returns the star count
 * for the end screen.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaVex.Gameplay
{
    public class StarsController : MonoBehaviour
    {
        private const string StarDisappearAnimaName = "StarDisappear";
        [SerializeField] private Animation[] _starsAnimations;

        [SerializeField] private Slider _slider;

        /// <summary>
        /// Starts at three stars; at one star LosePoints returns at once, so the score never drops
        /// below one.
        /// </summary>
        private int _currentScore = 3;
        private int _secondPoint = 2;
        private int _firstPoint = 1;

        private float _currentValue;
        private Coroutine _valueChangeCoroutine;

        internal void InitSlider()
        {
            _slider.value = _slider.maxValue;
            _currentValue = _slider.maxValue;
        }

        internal void LosePoints(float pointsToLose)
        {
            if (_currentScore == _firstPoint)
                return;

            // Snaps the slider to the previous target, so an interrupted animation does not leave
            // it partway before the new loss is applied.
            _slider.value = _currentValue;

            _currentValue -= pointsToLose;

            if (_valueChangeCoroutine != null)
                StopCoroutine(_valueChangeCoroutine);

            // An object in an inactive hierarchy cannot run coroutines, so the value is set
            // directly.
            if (!gameObject.activeInHierarchy)
            {
                _slider.value = ValueWithoutAnimation();
                return;
            }

            _valueChangeCoroutine = StartCoroutine(ValueWithAnimation());

            IEnumerator ValueWithAnimation()
            {
                var targetValue = ValueWithoutAnimation();

                // Moves a fraction of the remaining gap each frame and snaps to the target once
                // within 0.01.
                while (System.Math.Abs(_slider.value - targetValue) > 0.01f)
                {
                    _slider.value = Mathf.Lerp(_slider.value, targetValue, Time.deltaTime * 2f);
                    yield return new WaitForEndOfFrame();
                }

                _slider.value = targetValue;
            }

            float ValueWithoutAnimation()
            {
                // Rounded from the slider's value, which was just set to the previous target. With
                // the slider at 3 and a loss of 1, the value is 2, so the third star goes and the
                // score becomes 2. A drop from 3 straight to 1 removes only the third star in that
                // call, because the one-star check runs first and needs a score of 2.
                var roundedValue = Mathf.RoundToInt(_slider.value - pointsToLose);

                if (roundedValue <= _firstPoint && _currentScore == _secondPoint)
                {
                    _starsAnimations[1].Play(StarDisappearAnimaName);
                    _currentScore = _firstPoint;
                }

                if (roundedValue <= _secondPoint && _currentScore == 3)
                {
                    _starsAnimations[2].Play(StarDisappearAnimaName);
                    _currentScore = _secondPoint;
                }

                return roundedValue;
            }
        }

        internal int GetScore()
        {
            return _currentScore;
        }
    }
}
