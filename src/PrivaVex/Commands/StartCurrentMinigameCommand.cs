/*
 * Fungus command that starts whichever minigame the MinigameCanvas currently holds. If the
 * minigame is already there, it starts it and continues at once. Otherwise a coroutine checks
 * again once per frame until one appears, then starts it and continues. Either way the block goes
 * on only after StartMinigame has been called.
 */
using System.Collections;
using Fungus;
using PrivaVex.Canvases;
using PrivaVex.Managers;
using UnityEngine;

namespace PrivaVex.Commands
{
    [CommandInfo("CL custom commands", "Start Current Minigame", "Start Current Minigame")]
    [AddComponentMenu("")]
    [ExecuteInEditMode]
    public class StartCurrentMinigameCommand : Command
    {
        public override void OnEnter()
        {
            var mainCanvasManager = (MainCanvasManager)CoreCL.Instance.GetManager(typeof(MainCanvasManager));
            var minigameCanvas = (MinigameCanvas)mainCanvasManager.GetCanvas(typeof(MinigameCanvas));

            // When loading has already put a minigame on the canvas, it is started at once with no
            // frame delay.
            if (minigameCanvas.CurrentMinigame != null)
            {
                Debug.Log("Init");
                minigameCanvas.CurrentMinigame.StartMinigame();
                Continue();
            }
            else StartCoroutine(WaitForMinigame());

            // Local coroutine that shares the minigameCanvas reference from OnEnter; it has no
            // time limit and waits as long as the slot stays null.
            IEnumerator WaitForMinigame()
            {
                while (minigameCanvas.CurrentMinigame == null)
                {
                    Debug.Log("WAITFORINIT");
                    // Checks again at the end of each frame, after the frame's updates have run.
                    yield return new WaitForEndOfFrame();
                }

                Debug.Log("Init2");
                minigameCanvas.CurrentMinigame.StartMinigame();
                Continue();
            }
        }
    }
}
