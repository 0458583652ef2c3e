using System;
using DG.Tweening;
using UnityEngine;

namespace PrivaVex.Gameplay
{
    /// <summary>
    /// One state of a location scene; it fades its CanvasGroup out and in when the scene switches
    /// states.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class SceneStateHolder : MonoBehaviour
    {
        [SerializeField] private SceneStateData _sceneStateData;

        private Tween _fade;

        public SceneStateData SceneStateData => _sceneStateData;

        /// <summary>
        /// A new fade replaces the running one, so its onComplete is not called.
        /// </summary>
        public void Hide(float time, Action onComplete)
        {
            _fade?.Kill();
            _fade = GetComponent<CanvasGroup>().DOFade(0, time).OnComplete(() => onComplete?.Invoke()).SetLink(gameObject);
        }

        public void Show(float time)
        {
            _fade?.Kill();
            _fade = GetComponent<CanvasGroup>().DOFade(1, time).SetLink(gameObject);
        }
    }
}
