using Fungus;
using PrivaVex.Canvases;
using PrivaVex.Managers;
using UnityEngine;

namespace PrivaVex.Commands
{
    /// <summary>
    /// Hides the scene canvas, destroys the current scene and clears ActiveScene, then goes on;
    /// with no scene loaded it goes straight on.
    /// </summary>
    [CommandInfo("CL custom commands", "Unload CL Scene", "Unload CL Scene")]
    [AddComponentMenu("")]
    [ExecuteInEditMode]
    public class UnloadSceneCommand : Command
    {
        public override void OnEnter()
        {
            var canvasManager = (MainCanvasManager)CoreCL.Instance.GetManager(typeof(MainCanvasManager));
            if (canvasManager.CurrentActiveClScene == null)
            {
                Continue();
                return;
            }

            canvasManager.GetCanvas(typeof(SceneCanvas)).Hide(() =>
            {
                ((GameManager)CoreCL.Instance.GetManager(typeof(GameManager))).SetFungusVariable("ActiveScene", null);
                Destroy(canvasManager.CurrentActiveClScene.gameObject);
                canvasManager.CurrentActiveClScene = null;
                Continue();
            });
        }
    }
}
