/*
 * Win screen shown after a minigame. Start caches the Animation component and plays the default
 * clip. ShowWinScreen writes the score and a Russian word for "point" that depends on the count,
 * plays the appear clip and fires OnShowAction. It makes the screen clickable only after the clip
 * and one more frame. It also binds the continue button, which plays the disappear clip, fires
 * OnHideAction, gives the player the score as stars through the GameManager and then runs the
 * caller's callback.
 */
using System.Collections;
using System.Collections.Generic;
using PrivaVex.Data;
using PrivaVex.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PrivaVex.Gameplay
{
    public class WinLoseScreen : MonoBehaviour
    {
        /// <summary>
        /// Clip names that the Animation component on this object must contain.
        /// </summary>
        private const string AnimationDefault = "WinLoseScreenDefault";
        private const string AnimationDisappear = "WinLoseScreenDisappear";
        private const string AnimationAppear = "WinLoseScreenAppear";

        private Animation _winLoseScreenAnimation;
        [SerializeField] private TextMeshProUGUI _scoreCountText;
        [SerializeField] private TextMeshProUGUI _scoreCommentText;

        [SerializeField] private Button continueButton;
        [SerializeField] private UnityEvent OnShowAction;
        [SerializeField] private UnityEvent OnHideAction;

        private void Start()
        {
            // The Animation is cached once, in Start.
            _winLoseScreenAnimation = GetComponent<Animation>();
            _winLoseScreenAnimation.Play(AnimationDefault);
        }

        public void ShowWinScreen(int score, List<FinishMinigameScreen> finishScreenData, System.Action onContinue)
        {
            // A score of 3 shows "+3".
            _scoreCountText.text = $"+{score}";
            // Only 1 gets the singular "балл"; every other score, for example 2, gets "балла".
            _scoreCommentText.text = score == 1 ? "балл" : "балла";
            _winLoseScreenAnimation.Play(AnimationAppear);
            // The wait equals the appear clip's length, so input opens only after the screen has
            // finished appearing.
            StartCoroutine(WaitAppear(_winLoseScreenAnimation.GetClip(AnimationAppear).length));
            OnShowAction?.Invoke();
            // The listener of an earlier show is replaced, so one click adds the stars once.
            continueButton.onClick.RemoveAllListeners();
            continueButton.onClick.AddListener(() => ContinueGame(score, onContinue));
        }

        /// <summary>
        /// Turns on interaction and raycast blocking on this object's CanvasGroup after the delay
        /// plus one end of frame.
        /// </summary>
        private IEnumerator WaitAppear(float delay)
        {
            yield return new WaitForSeconds(delay);
            yield return new WaitForEndOfFrame();
            GetComponent<CanvasGroup>().interactable = true;
            GetComponent<CanvasGroup>().blocksRaycasts = true;
        }

        /// <summary>
        /// Stars are added before onContinue runs, so the callback already sees the new total.
        /// </summary>
        private void ContinueGame(int score, System.Action onContinue)
        {
            _winLoseScreenAnimation.Play(AnimationDisappear);
            OnHideAction?.Invoke();
            ((GameManager)CoreCL.Instance.GetManager(typeof(GameManager))).AddStars(score);
            onContinue.Invoke();
        }
    }
}
