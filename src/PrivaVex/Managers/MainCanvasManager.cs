/*
 * Registers every child CanvasCL by concrete type and initializes them one after another.
 * CreateMinigame and CreateScene swap the displayed content in the same way. If content of the
 * same kind is already active, the loading screen runs and the new instance is spawned before the
 * old one is destroyed. Otherwise the matching canvas is shown and the content is spawned. Active
 * content of the other kind is hidden in parallel and destroyed in the hide callback.
 * cantSpawnNewObject stays true from the request until the spawn callback, and the ActiveScene and
 * ActiveMinigame Fungus variables are updated through GameManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PrivaVex.Canvases;
using PrivaVex.Data;
using PrivaVex.Gameplay;
using UnityEngine;

namespace PrivaVex.Managers
{
    public class MainCanvasManager : ManagerCL
    {
        /// <summary>
        /// Keyed by concrete type, so only one canvas per class can be registered; a second child
        /// of the same type makes Dictionary.Add throw.
        /// </summary>
        private Dictionary<Type, CanvasCL> _canvasCls = new Dictionary<Type, CanvasCL>();

        internal SceneCL PreviousActiveClScene;
        internal SceneCL CurrentActiveClScene;
        
        internal MinigameCl PreviousActiveMinigame;
        internal MinigameCl CurrentActiveMinigame;

        internal bool winLoseWindowActive;
        
        internal bool cantSpawnNewObject;

        internal Canvas mainCanvasScaler;
        
        public override IEnumerator Init(CoreCL core)
        {
            yield return base.Init(core);
            mainCanvasScaler = GetComponent<Canvas>();
            foreach (var canvas in GetComponentsInChildren<CanvasCL>())
            {
                _canvasCls.Add(canvas.GetType(), canvas);
            }

            // Each canvas's Init coroutine finishes before the next one starts.
            foreach (var canvas in _canvasCls.Values)
            {
                yield return canvas.Init();
            }
            
        }

        internal void CreateMinigame(MinigameData data, Action onComplete)
        {
            var sceneCanvas = (SceneCanvas)GetCanvas(typeof(SceneCanvas));
            var minigameCanvas = (MinigameCanvas)GetCanvas(typeof(MinigameCanvas));
            var loadingScreenCanvas = (LoadingScreenCanvas)GetCanvas(typeof(LoadingScreenCanvas));
            GameManager gameManager = (GameManager)CoreCL.Instance.GetManager(typeof(GameManager));
            
            // Set for the whole swap and cleared only in the spawn callback, after the new
            // minigame is stored.
            cantSpawnNewObject = true;
            // An existing minigame means replacement behind the loading screen; otherwise the
            // minigame canvas is shown and loaded directly.
            if (CurrentActiveMinigame != null)
            {
                loadingScreenCanvas.ShowScreen(Replace);
            }
            else
            {
                minigameCanvas.Show(Load);
            }

            // Runs alongside the branch above: the scene canvas hides while the minigame loads,
            // and the scene object is destroyed once the hide completes.
            if (CurrentActiveClScene != null)
            {
                sceneCanvas.Hide(DeleteCLScene);
            }

            void Replace()
            {
                gameManager.SetFungusVariable("ActiveScene",null);
                // The old minigame is kept until the new one exists, so it is destroyed only
                // inside the spawn callback.
                PreviousActiveMinigame = CurrentActiveMinigame;
                minigameCanvas.SpawnMinigame(data, 
                    (cl) =>
                    {
                        CurrentActiveMinigame = cl;

                        if (PreviousActiveMinigame != null)
                        {
                            Destroy(PreviousActiveMinigame.gameObject);
                        }
                        cantSpawnNewObject = false;
                        
                        onComplete.Invoke();
                    });
                // ActiveMinigame is requested right after spawning begins, without waiting for the
                // spawn callback; the write itself still waits for GameReady.
                gameManager.SetFungusVariable("ActiveMinigame",data);
            }

            void Load()
            {
                minigameCanvas.SpawnMinigame(data, 
                    (cl) =>
                    {
                        CurrentActiveMinigame = cl;
                        cantSpawnNewObject = false;
                        
                        onComplete.Invoke();
                    });
                gameManager.SetFungusVariable("ActiveMinigame",data);
            }

            void DeleteCLScene()
            {
                gameManager.SetFungusVariable("ActiveScene",null);
                
                Destroy(CurrentActiveClScene.gameObject);
            }
        }

        internal void CreateScene(SceneData data, Action onComplete)
        {
            var sceneCanvas = (SceneCanvas)GetCanvas(typeof(SceneCanvas));
            var minigameCanvas = (MinigameCanvas)GetCanvas(typeof(MinigameCanvas));
            var loadingScreenCanvas = (LoadingScreenCanvas)GetCanvas(typeof(LoadingScreenCanvas));
            GameManager gameManager = (GameManager)CoreCL.Instance.GetManager(typeof(GameManager));
            
            cantSpawnNewObject = true;
            if (CurrentActiveClScene != null)
            {
                loadingScreenCanvas.ShowScreen(Replace);
            }
            else
            {
                sceneCanvas.Show(Load);
            }

            if (CurrentActiveMinigame != null)
            {
                minigameCanvas.Hide(DeleteActive);
            }

            void Replace()
            {
                gameManager.SetFungusVariable("ActiveScene",null);
                // Captured in a local, so the scene destroyed in the callback is the one shown
                // when the replacement began.
                var previousScene = CurrentActiveClScene;
                sceneCanvas.SpawnScene(data, (cl) =>
                {
                    CurrentActiveClScene = cl;
                    if (previousScene != null)
                    {
                        Destroy(previousScene.gameObject);
                    }
                    cantSpawnNewObject = false;
                    onComplete.Invoke();
                });
                gameManager.SetFungusVariable("ActiveScene",data);
            }

            void Load()
            {
                sceneCanvas.SpawnScene(data, (cl) =>
                {
                    CurrentActiveClScene = cl;
                    cantSpawnNewObject = false;
                    onComplete.Invoke();
                });
                // As with minigames, ActiveScene is requested when spawning begins, not when it
                // completes.
                gameManager.SetFungusVariable("ActiveScene",data);
            }

            // Clears CurrentActiveMinigame after destroying it, so the next CreateMinigame takes
            // the direct load path.
            void DeleteActive()
            {
                gameManager.SetFungusVariable("ActiveMinigame",null);
                Destroy(CurrentActiveMinigame.gameObject);
                CurrentActiveMinigame = null;
            }
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for a type with no registered child
        /// canvas.
        /// </summary>
        internal CanvasCL GetCanvas(Type type) => _canvasCls[type];
    }
}
