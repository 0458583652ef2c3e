/*
 * Keeps one SceneStateHolder child visible at a time and zooms the target rect toward a character.
 * Awake gathers every holder, inactive ones included, hides each one instantly and activates it,
 * then shows the default state. GoToNextLocationState finds the holder whose type and id match.
 * Show then cross-fades to it by hiding the current state and showing the new one from the hide
 * callback. ZoomScene moves the target's pivot onto a character before scaling, and UnzoomScene
 * scales back to one.
 */
using System;
using System.Collections;
using PrivaVex.Data;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PrivaVex.Gameplay
{
    public class SceneCL : MonoBehaviour
    {
        protected CoreCL Core;
        protected SceneData data;

        public RectTransform target;

        [Range(1, 20)] [SerializeField] private float animationSpeed;

        [SerializeField] private float _clossFadeAnimationTime = 0.02f;
        [SerializeField] private SceneStateHolder _defaultSceneState;
        private List<SceneStateHolder> _sceneStates = new List<SceneStateHolder>();

        private Coroutine _zoomCoroutine;
        private SceneStateHolder _currentSceneState;

        private void Awake()
        {
            _sceneStates = gameObject.GetComponentsInChildren<SceneStateHolder>(true).ToList();
            foreach (var scene in _sceneStates)
            {
                scene.Hide(0, null);
                scene.gameObject.SetActive(true);
            }

            Show(_defaultSceneState);
        }

        /// <summary>
        /// Both SceneType and StateId must match; the first matching holder wins, and no match only
        /// logs an error.
        /// </summary>
        public void GoToNextLocationState(SceneStateData sceneState)
        {
            foreach (var scene in _sceneStates)
            {
                if (scene.SceneStateData.SceneType.Equals(sceneState.SceneType) && scene.SceneStateData.StateId.Equals(sceneState.StateId))
                {
                    Show(scene);
                    return;
                }
            }
            Debug.LogError($"There is no scene state {sceneState.SceneType} Id:{sceneState.StateId}");
        }

        /// <summary>
        /// If a state is showing, it is hidden over the fade time and this method calls itself from
        /// the hide callback. Clearing _currentSceneState first makes that second call take the
        /// show branch.
        /// </summary>
        private void Show(SceneStateHolder holder)
        {
            if (_currentSceneState != null)
            {
                _currentSceneState.Hide(_clossFadeAnimationTime, () => Show(holder));
                _currentSceneState = null;
            }
            else
            {
                _currentSceneState = holder;
                _currentSceneState?.Show(_clossFadeAnimationTime);
            }
        } 

        /// <summary>
        /// Changes the pivot and anchors without moving the rect on screen: the pivot shift is
        /// scaled by the rect's size, converted to world space and added to the position. For a
        /// 200×100 rect whose pivot moves from (0.5, 0.5) to (1, 0.5), the local offset is (100,
        /// 0).
        /// </summary>
        private void SetPivot(RectTransform targetObj, Vector2 pivot)
        {
            var deltaPivot = pivot - targetObj.pivot;
            deltaPivot.Scale(targetObj.rect.size);
            var newPosition = targetObj.position + targetObj.TransformVector(deltaPivot);
            targetObj.pivot = pivot;
            targetObj.anchorMin = pivot;
            targetObj.anchorMax = pivot;
            targetObj.position = newPosition;
        }

        /// <summary>
        /// Moves the target's pivot onto the character standing on the location, then scales the
        /// target up around it.
        /// </summary>
        internal void ZoomScene(CharacterData charData, float zoom)
        {
            SetPivot(target, CharactersController.Instance.GetCharacter(charData).GetLocationCharacterPosition());
            Zoom(true, zoom);
        }

        internal void UnzoomScene()
        {
            Zoom(false, 1);
        }

        private void Zoom(bool zoomIn, float zoomAmount)
        {
            if (_zoomCoroutine != null)
                StopCoroutine(_zoomCoroutine);
            _zoomCoroutine = StartCoroutine(ZoomCoroutine(zoomIn, zoomAmount, () => { }));
        }

        /// <summary>
        /// timeElapsed grows by deltaTime × animationSpeed and the loop stops past animationSpeed,
        /// so it runs for about one second at any speed. Each frame also pulls anchoredPosition
        /// toward zero.
        /// </summary>
        private IEnumerator ZoomCoroutine(bool zoomIn, float zoomAmount, Action onComplete)
        {
            Vector3 zoom = zoomIn ? new Vector3(zoomAmount, zoomAmount, zoomAmount) : Vector3.one;

            var timeElapsed = 0f;
            while (timeElapsed <= animationSpeed)
            {
                target.transform.localScale = Vector3.Lerp(target.transform.localScale, zoom,
                    timeElapsed * Time.deltaTime * animationSpeed);

                target.anchoredPosition = Vector2.Lerp(target.anchoredPosition, Vector3.zero,
                    timeElapsed * Time.deltaTime * animationSpeed);

                timeElapsed += Time.deltaTime * animationSpeed;

                yield return new WaitForEndOfFrame();
            }
        }
    }
}
