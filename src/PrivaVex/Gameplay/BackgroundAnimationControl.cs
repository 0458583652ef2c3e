/*
 * Plays a named clip from the Animation component on a UI image in reaction to a right or wrong
 * answer. While the clip runs, it writes the two serialized values into the image's material as
 * shader properties on every frame. Awake gives the image its own material copy so these writes
 * stay on this image. Each new request stops the coroutine of the request before it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaVex.Gameplay
{
    public class BackgroundAnimationControl : MonoBehaviour
    {
        private static readonly int GlowAmount = Shader.PropertyToID("_GlowGlobal");
        private static readonly int GradAmount = Shader.PropertyToID("_GradBlend");

        [Range(1f, 20f)] [SerializeField] 
        private float _glowAmount;
        [Range(0f, 2f)] [SerializeField] 
        private float _gradAmount;

        private Image _image;

        [SerializeField] private Animation _animation;

        private Coroutine _animationCoroutine;

        /// <summary>
        /// Replaces the image's material with a copy so SetFloat changes only this instance. It
        /// also takes the Animation from this object, which overrides any reference set in the
        /// Inspector.
        /// </summary>
        private void Awake()
        {
            _image = GetComponent<Image>();
            _image.material = new Material(_image.material);

            _animation = GetComponent<Animation>();
        }

        private void OnDestroy()
        {
            // The copy made in Awake goes with this image.
            Destroy(_image.material);
        }

        public void AnimateCorrectAnswer(System.Action onComplete)
        {
            AnimateBackground("BackgroundCorrectAnim", onComplete);
        }

        public void AnimateIncorrectAnswer(System.Action onComplete)
        {
            AnimateBackground("BackgroundErrorAnim", onComplete);
        }

        private void AnimateBackground(string animationName, System.Action onComplete)
        {
            // A call that interrupts a running clip stops that clip's coroutine, so the earlier
            // onComplete is never invoked.
            if (_animationCoroutine != null)
            {
                StopCoroutine(_animationCoroutine);
            }

            _animationCoroutine = StartCoroutine(AnimationCoroutine());
            
            IEnumerator AnimationCoroutine()
            {
                _animation.clip = _animation.GetClip(animationName);
                _animation.Play();

                // Whatever the two fields hold during each frame of the clip reaches the shader.
                // onComplete runs on the first frame the clip is no longer playing.
                while (_animation.isPlaying)
                {
                    _image.material.SetFloat(GradAmount, _gradAmount);
                    _image.material.SetFloat(GlowAmount, _glowAmount);
                    yield return null;
                }

                onComplete();
            }
        }
    }
}
