/*
 * Holds the running minigame and swaps in a new one. SpawnMinigame moves the current minigame
 * under the additional parent with prepare clips, then instantiates the new prefab under the main
 * parent and plays the appear and disappear clips. It calls back with the new minigame after the
 * appear clip's length. Hide opens the loading screen and runs the base disappear only at that
 * screen's midpoint, so the change happens behind the transition.
 */
using System;
using System.Collections;
using PrivaVex.Gameplay;
using PrivaVex.Data;
using UnityEngine;
using Object = UnityEngine.Object;
#pragma warning disable CS0649
#pragma warning disable CS0169

namespace PrivaVex.Canvases
{
    public class MinigameCanvas : CanvasCL
    {
        private MinigameCl _currentMinigame;
        private MinigameCl _oldMinigame;

        public MinigameCl CurrentMinigame
        {
            get { return _currentMinigame; }
        }
        
        [HideInInspector]
        public HelpCanvas _helpCanvas;
        
        [SerializeField, Range(1f, 20f)]
        private float _animationSpeed;

        [SerializeField]
        private string _sceneAppearAnimation = "SceneAppear";
        [SerializeField]
        private string _sceneDisappearAnimation = "SceneDisappear";
        [SerializeField]
        private string _parentPrepareAnimation = "ScenePrepareParent";
        [SerializeField]
        private string _additionalParentPrepareAnimation = "ScenePrepareAdditionalParent";

        private float _zoomScaleAmount;
        
        private Coroutine _zoomAnimationCoroutine;
        private Coroutine _switchScenesCoroutine;

        internal override System.Collections.IEnumerator Init()
        {
            // Base Init runs first so _mainCanvasManager is set before the help canvas lookup.
            yield return base.Init();
            _helpCanvas = (HelpCanvas) _mainCanvasManager.GetCanvas(typeof(HelpCanvas));
        }

        internal void SpawnMinigame(MinigameData data, Action<MinigameCl> onComplete)
        {
            Debug.Log("TRY_SPAWN_GAME");
            if(_switchScenesCoroutine != null)
                StopCoroutine(_switchScenesCoroutine);
            _switchScenesCoroutine = StartCoroutine(SwitchScene(() =>
            {
                onComplete(_currentMinigame);
            }));
            IEnumerator SwitchScene(Action onAnimEnd)
            {
                var mainAnim = mainParent.GetComponent<Animation>();
                var addAnim = additionalParent.GetComponent<Animation>();
                if (_currentMinigame != null)
                {
                    // The old minigame is kept only by reference and reparented; it is not
                    // destroyed here.
                    _oldMinigame = _currentMinigame;
                    addAnim.Play(_additionalParentPrepareAnimation);
                    // One frame passes between the additional parent's prepare clip and the
                    // reparenting.
                    yield return new WaitForEndOfFrame();
                    _oldMinigame.transform.SetParent(additionalParent);
                    mainAnim.Play(_parentPrepareAnimation);
                }
                // With no previous minigame, only this path runs, though the disappear clip still
                // plays on the additional parent.
                _currentMinigame = Object.Instantiate(data.ObjectPrefab, mainParent).GetComponent<MinigameCl>();
                mainAnim.Play(_sceneAppearAnimation);
                addAnim.Play(_sceneDisappearAnimation);
                // The minigame is initialised right after instantiation, before the appear wait
                // ends.
                _currentMinigame.Init(data);
                yield return new WaitForSeconds(mainAnim.GetClip(_sceneAppearAnimation).length);
                onAnimEnd();
            }
        }

        internal override void Hide(Action onComplete)
        {
            Debug.Log("hide_minigame");
            ((LoadingScreenCanvas)_mainCanvasManager.GetCanvas(typeof(LoadingScreenCanvas))).ShowScreen(() =>
            {
                base.Hide(onComplete);
            });
        }
    }
}
