/*
 * Base for canvases that show and hide by playing named clips on their own Animation component.
 * Init looks up the canvas manager and the "Parent" and "AdditionalParent" children, then starts
 * the canvas hidden. Show and Hide share one coroutine slot, so a new call cancels the pending one
 * and that call's onComplete never runs. The component's enabled flag changes only after the
 * clip's full length has elapsed, so it lags the start of the animation.
 */
using System;
using PrivaVex.Managers;
using UnityEngine;
#pragma warning disable CS0649
#pragma warning disable CS0169

namespace PrivaVex.Canvases
{
    public class CanvasCL : MonoBehaviour
    {
        protected MainCanvasManager _mainCanvasManager;
        protected Transform mainParent;
        protected Transform additionalParent;
        protected Animation mainAnimation;
        protected Coroutine showHideCoroutine;
        private const string ParentName = "Parent";
        private const string AdditionalParentName = "AdditionalParent";
        private const string AppearAnimationName = "DefaultWindowAppear";
        private const string DisappearAnimationName = "DefaultWindowDisappear";

        internal virtual System.Collections.IEnumerator Init()
        {
            // Derived canvases rely on this field being set once base Init has run, so they call
            // base first or look the manager up themselves.
            _mainCanvasManager = (MainCanvasManager)CoreCL.Instance.GetManager(typeof(MainCanvasManager));
            mainParent = transform.Find(ParentName);
            additionalParent = transform.Find(AdditionalParentName);
            mainAnimation = GetComponent<Animation>();
            // Every canvas starts out by playing its disappear clip and ending disabled; the
            // callback is empty because nothing waits on it.
            Hide(() => { });
            yield return null;
        }

        internal virtual void Show(Action onComplete)
        {
            // Cancelling the running coroutine keeps a Hide that is still waiting from disabling a
            // canvas that was shown in the meantime.
            if (showHideCoroutine != null)
                StopCoroutine(showHideCoroutine);
            showHideCoroutine = StartCoroutine(ShowHide());
            System.Collections.IEnumerator ShowHide()
            {
                mainAnimation.Play(AppearAnimationName);
                // The wait uses the clip's length, not the animation's actual stop, so a clip that
                // is played at a different speed still waits its nominal length.
                yield return new WaitForSeconds(mainAnimation.GetClip(AppearAnimationName).length);
                enabled = true;
                onComplete();
            }
        }
        internal virtual void Hide(Action onComplete)
        {
            if (showHideCoroutine != null)
                StopCoroutine(showHideCoroutine);
            showHideCoroutine = StartCoroutine(HideShow());

            System.Collections.IEnumerator HideShow()
            {
                mainAnimation.Play(DisappearAnimationName);
                yield return new WaitForSeconds(mainAnimation.GetClip(DisappearAnimationName).length);
                enabled = false;
                onComplete();
            }
        }
    }
}
