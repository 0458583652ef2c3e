/*
 * Fungus command that holds its block until the minigame on the MinigameCanvas reports
 * gameCompleted. On entry it records the minigame's name and then checks it each frame. If the
 * minigame is replaced by one with another name or disappears, the block is stopped. When
 * gameCompleted turns true, the block continues. The coroutine starts only if a minigame is
 * present on entry.
 */
using System.Collections;
using Fungus;
using PrivaVex.Canvases;
using PrivaVex.Managers;
using UnityEngine;

namespace PrivaVex.Commands
{
    [CommandInfo("CL custom commands", "Wait For Minigame End Command", "Wait For Minigame End Command")]
    [AddComponentMenu("")]
    [ExecuteInEditMode]
    public class WaitForMinigameEndCommand : Command
    {
        public override void OnEnter()
        {
            var mainCanvasManager = (MainCanvasManager)CoreCL.Instance.GetManager(typeof(MainCanvasManager));
            var minigameCanvas = (MinigameCanvas)mainCanvasManager.GetCanvas(typeof(MinigameCanvas));

            // The wait only starts when a minigame is present; otherwise no coroutine is started
            // here.
            if (minigameCanvas.CurrentMinigame != null)
            {
                StartCoroutine(WaitForMinigameEnd());
            }

            IEnumerator WaitForMinigameEnd()
            {
                // The name taken at the start marks which minigame this wait belongs to.
                string minigame = minigameCanvas.CurrentMinigame.name;
                // A destroyed minigame still reads its gameCompleted field, and the null check
                // below then stops the block.
                while (!minigameCanvas.CurrentMinigame.gameCompleted)
                {
                    if (minigameCanvas.CurrentMinigame != null)
                    {
                        // A minigame with a different name means the original was replaced, so the
                        // block is stopped.
                        if (minigameCanvas.CurrentMinigame.name != minigame)
                        {
                            StopParentBlock();
                            yield break;
                        }
                    }
                    else
                    {
                        StopParentBlock();
                        yield break;
                    }

                    yield return new WaitForEndOfFrame();
                }

                // Reached once the original minigame sets gameCompleted to true.
                Continue();
            }
        }
    }
}
