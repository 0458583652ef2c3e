/*
 * Transition screen that covers a scene change. ShowScreen makes the canvas opaque and plays
 * either the Spine "buse" animation or a legacy clip. It calls onMid once, when elapsed time
 * passes middlePercentage of the clip length, the point where content behind the screen can be
 * swapped. Spine wins when both are set, and the length is measured once in Awake. Hide only sets
 * alpha to 0, with no animation and without calling onComplete.
 */
using System;
using System.Collections;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable CS0649
#pragma warning disable CS0169

namespace PrivaVex.Canvases
{
    public class LoadingScreenCanvas : CanvasCL
    {
        [Header("If animation")]
        [SerializeField]
        protected Animation animation;
        [SerializeField]
        private float middlePercentage = 50f;
        
        [SerializeField]
        private string defaultAnimationName;
        [SerializeField]
        private string animationName;

        [Header("If spine")]
        [SerializeField]
        protected SkeletonGraphic transition;
        private float animationLength;
        private float currentLength;
        private Coroutine anim;

        private void Awake()
        {
            if (transition != null)
            {
                // The Duration of the Spine animation in seconds becomes the length the coroutine
                // runs for.
                animationLength = transition.SkeletonData.FindAnimation("buse").Duration;
            }
            else if(animation != null)
            {
                animationLength = animation.GetClip(animationName).length;
                animation.Play(defaultAnimationName);
            }

            Debug.Log(animationLength);
        }
        public void ShowScreen(Action onMid)
        {
            GetComponent<CanvasGroup>().alpha = 1;
            if (transition != null)
                transition.gameObject.SetActive(true);
            else if (animation != null)
                animation.gameObject.SetActive(true);

            // passed is local to each call, so each ShowScreen fires onMid at most once.
            bool passed = false;
            // Restarting stops an earlier run, so that run's onMid is lost if it had not fired
            // yet.
            if (anim != null)
                StopCoroutine(anim);
            anim = StartCoroutine(ShowScreenCoroutine());
            IEnumerator ShowScreenCoroutine()
            {
                Debug.Log("ShowLoadScreen");
                currentLength = 0;
                yield return new WaitForEndOfFrame();
                if (transition != null)
                {
                    transition.AnimationState.SetAnimation(0, "buse", false);
                }
                else if (animation != null)
                {
                    animation.Play(animationName);
                }
                yield return new WaitForEndOfFrame();
                // The loop runs for the measured clip length; dividing by a hundredth of it turns
                // elapsed time into a percentage, so 50 % of a 2.7333 s clip is about 1.37 s.
                while (currentLength < animationLength)
                {
                    // The elapsed time stays below the length inside the loop, so the ratio stays
                    // under 100 and a middlePercentage of 100 or more never fires onMid. At 0 it
                    // fires on the second pass, after the first frame's time is added.
                    if (currentLength / (animationLength / 100f) > middlePercentage && !passed)
                    {
                        onMid.Invoke();
                        passed = true;
                    }
                    // The count advances by scaled frame time, so a changed Time.timeScale
                    // stretches or shortens the screen.
                    currentLength += Time.deltaTime;
                    yield return new WaitForEndOfFrame();
                }

                Debug.Log("EndOfLoadScreen");
            }
        }

        internal override void Hide(Action onComplete)
        {
            // Only the alpha drops; the animation objects stay active and onComplete is not
            // invoked.
            GetComponent<CanvasGroup>().alpha = 0;
        }
    }
}
