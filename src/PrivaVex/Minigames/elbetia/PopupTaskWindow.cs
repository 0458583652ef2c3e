/*
 * Shows a popup by playing an open animation clip, then closes it either when the continue button
 * is pressed or after a set wait. The close callback runs once the close clip's length has passed.
 * _callback is shared, so a new Show call replaces any pending callback.
 */
using DG.Tweening;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaVex.Minigames.elbetia
{ 
    public class PopupTaskWindow : MonoBehaviour
    {
        [SerializeField] private Animation _animation;
        [SerializeField] private Button _continueButton;

        [SerializeField] private TMP_Text _title;
        [SerializeField] private TMP_Text _task;

        private const string OPEN_ANIM = "PopupPanelOpen";
        private const string CLOSE_ANIM = "PopupPanelClose";

        private Action _callback;

        public void SetContent(string titleText, string taskText)
        {
            _title.text = titleText;
            _task.text = taskText;
        }
        public void ShowAndWait(Action onClose = null)
        {
            _callback = onClose;
            _animation.Play(OPEN_ANIM);
            // Hide removes every listener from the button when it runs.
            _continueButton.onClick.AddListener(Hide);
        }
        public void ShowAndHide(float waitTime, Action onClose = null)
        {
            _callback = onClose;
            _animation.Play(OPEN_ANIM);
            // The wait starts with the open clip, so adding the clip's length counts waitTime from
            // the end of the opening. A 0.5 s clip with waitTime 2 starts closing at 2.5 s.
            float openAnimLength = _animation.GetClip(OPEN_ANIM).length;
            StartCoroutine(Wait(openAnimLength + waitTime, Hide));
        }

        private IEnumerator Wait(float duration, Action callback)
        {
            yield return new WaitForSeconds(duration);
            callback?.Invoke();
        }

        private void Hide()
        {
            _continueButton.onClick.RemoveAllListeners();
            // The callback is delayed by the clip's length so it runs after the close animation
            // finishes.
            float closeAnimLength = _animation.GetClip(CLOSE_ANIM).length;
            _animation.Play(CLOSE_ANIM);
            StartCoroutine(Wait(closeAnimLength, _callback));
        }
    }
}
