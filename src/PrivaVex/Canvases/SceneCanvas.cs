/*
 * Swaps the displayed scene with animated transitions and hides the canvas behind a loading
 * screen. SpawnScene runs a coroutine that moves any current scene under additionalParent,
 * instantiates the new prefab under mainParent, plays the appear and disappear clips, and reports
 * the new scene after the appear clip's length. A new request stops the running switch first, so
 * only the latest request reaches its callback.
 */
using System;
using System.Collections;
using PrivaVex.Data;
using PrivaVex.Gameplay;
using UnityEngine;

namespace PrivaVex.Canvases
{   public class SceneCanvas : CanvasCL
    {
        #region Setup        
        private SceneCL _currentScene;
        private SceneCL _oldScene;
        [Range(1,20),SerializeField] private float _animationSpeed;
        [SerializeField] private string sceneAppearAnimation = "SceneAppear";
        [SerializeField] private string sceneDisappearAnimation = "SceneDisappear";
        [SerializeField] private string parentPrepareAnimation = "ScenePrepareParent";
        [SerializeField] private string additionalParentPrepareAnimation = "ScenePrepareAdditionalParent";

        private float _zoomScaleAmount;
        private Coroutine _zoomAnimationCoroutine;
        private Coroutine _switchScenesCoroutine;

        internal SceneCL CurrentScene => _currentScene;

        #endregion

        #region Methods

        internal void SpawnScene(SceneData data, Action<SceneCL> onComplete)
        {
            // A stopped earlier switch never invokes its onComplete.
            if (_switchScenesCoroutine != null) StopCoroutine(_switchScenesCoroutine);
            _switchScenesCoroutine = StartCoroutine(
                    SwitchScenesRoutine(()=> { onComplete.Invoke(_currentScene); }))
                    ;

            IEnumerator SwitchScenesRoutine(Action onAnimEnd)
            {
                Animation mainAnim = mainParent.GetComponent<Animation>();
                Animation addAnim = additionalParent.GetComponent<Animation>();

                if (_currentScene != null)
                {
                    _oldScene = _currentScene;
                
                    addAnim.Play(additionalParentPrepareAnimation);
                    // The old scene is reparented only after the additional parent's prepare clip
                    // has had a frame to start.
                    yield return new WaitForEndOfFrame();
                    
                    _oldScene.transform.SetParent(additionalParent);
                    
                    mainAnim.Play(parentPrepareAnimation);
                }
                
                _currentScene = Instantiate(data.ObjectPrefab,mainParent)
                    .GetComponent<SceneCL>();

                mainAnim.Play(sceneAppearAnimation);
                addAnim.Play(sceneDisappearAnimation);

                // The wait uses only the appear clip's length, so a longer disappear clip may
                // still be playing when onComplete runs.
                yield return new WaitForSeconds(mainAnim.GetClip(sceneAppearAnimation).length);
                
                onAnimEnd.Invoke();
            }
        }

        /// <summary>
        /// The loading screen is shown first, and location characters are hidden and the base hide
        /// is run only after it reports done.
        /// </summary>
        internal override void Hide(Action onComplete)
        {
            LoadingScreenCanvas loadingScreenCanvas = (LoadingScreenCanvas)_mainCanvasManager.GetCanvas(typeof(LoadingScreenCanvas));
            loadingScreenCanvas.ShowScreen(() =>
            {
                CharactersController.Instance.HideAllLocationCharacters();
                base.Hide(onComplete);
            });
        }
        #endregion
    }
}
