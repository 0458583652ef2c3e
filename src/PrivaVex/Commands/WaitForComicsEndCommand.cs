/*
 * Fungus command that holds its block while a comic plays. It records the name of the scene active
 * on entry, then waits a frame and checks each frame while the GameManager's activeComics flag is
 * set. If the scene is removed or swapped for another while the comic runs, or once the flag
 * clears, the block is stopped rather than continued. The block continues only when the comic ends
 * with its original scene still loaded.
 */
using System.Collections;
using Fungus;
using PrivaVex.Managers;
using UnityEngine;

namespace PrivaVex.Commands
{
    [CommandInfo("CL custom commands", "Wait For Comics End Command", "Wait For Comics End Command")]
    [AddComponentMenu("")]
    [ExecuteInEditMode]
    public class WaitForComicsEndCommand : Command
    {
        public override void OnEnter()
        {
            var manager = (GameManager)CoreCL.Instance.GetManager(typeof(GameManager));
            // The name of the scene active on entry is used later to tell whether the comic's
            // scene has been swapped.
            string comicsSceneName = manager._canvasManager.CurrentActiveClScene.name;

            StartCoroutine(WaitForComicsEnd());

            IEnumerator WaitForComicsEnd()
            {
                // The first check waits one frame, so a flag set in the same frame as entry is
                // still seen.
                yield return new WaitForEndOfFrame();
                while (manager.activeComics)
                {
                    if (manager._canvasManager.CurrentActiveClScene != null)
                    {
                        // A scene with a different name means another scene has replaced the
                        // comic, so the block is stopped instead of continued.
                        if (manager._canvasManager.CurrentActiveClScene.name != comicsSceneName)
                        {
                            StopParentBlock();
                            yield break;
                        }
                    }
                    else
                    {
                        // With no scene loaded at all, the block is stopped too.
                        StopParentBlock();
                        yield break;
                    }

                    yield return new WaitForEndOfFrame();
                }

                // A comic closed with its scene also clears activeComics; the block stops then too.
                if (manager._canvasManager.CurrentActiveClScene == null ||
                    manager._canvasManager.CurrentActiveClScene.name != comicsSceneName)
                {
                    StopParentBlock();
                    yield break;
                }

                // Reached only when the comic ended and the original scene is still loaded.
                Continue();
            }
        }
    }
}
