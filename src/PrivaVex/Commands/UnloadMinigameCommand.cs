using Fungus;
using PrivaVex.Canvases;
using PrivaVex.Managers;
using UnityEngine;

namespace PrivaVex.Commands
{
    /// <summary>
    /// Hides the minigame canvas, destroys the current minigame and clears ActiveMinigame, then
    /// goes on; with no minigame loaded it goes straight on.
    /// </summary>
    [CommandInfo("CL custom commands", "Unload CL Minigame", "Unload CL Minigame")]
    [AddComponentMenu("")]
    [ExecuteInEditMode]
    public class UnloadMinigameCommand : Command
    {
        public override void OnEnter()
        {
            var canvasManager = (MainCanvasManager)CoreCL.Instance.GetManager(typeof(MainCanvasManager));
            if (canvasManager.CurrentActiveMinigame == null)
            {
                Continue();
                return;
            }

            canvasManager.GetCanvas(typeof(MinigameCanvas)).Hide(() =>
            {
                ((GameManager)CoreCL.Instance.GetManager(typeof(GameManager))).SetFungusVariable("ActiveMinigame", null);
                Destroy(canvasManager.CurrentActiveMinigame.gameObject);
                canvasManager.CurrentActiveMinigame = null;
                Continue();
            });
        }
    }
}
