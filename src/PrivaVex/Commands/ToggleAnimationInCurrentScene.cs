/*
 * Fungus command that plays a named clip on the Animation component of the scene shown on the
 * SceneCanvas. Playback is skipped when the name is empty, no scene is loaded or the scene has no
 * Animation component. The block continues in every case. GetSummary shows the clip name and sets
 * a yellow or cyan button colour.
 */
using Fungus;
using PrivaVex.Canvases;
using PrivaVex.Managers;
using UnityEngine;

namespace PrivaVex.Commands
{
    [CommandInfo("CL toggle scene animation", "ToggleAnimation", "Toggle Animation in Scene")]
    [AddComponentMenu("TgglAnim")]
    [ExecuteInEditMode]
    public class ToggleAnimationInCurrentScene : Command
    {
        [SerializeField] private string animationName;

        /// <summary>
        /// Holds Color's default value until GetSummary first runs, then yellow or cyan.
        /// </summary>
        private Color _color;

        #region Overrides of Command

        public override void OnEnter()
        {
            // An empty name skips the lookup and playback, but execution still reaches Continue
            // below.
            if (animationName != string.Empty)
            {
                var clSceneCanvas =
                    (SceneCanvas)((MainCanvasManager)CoreCL.Instance.GetManager(typeof(MainCanvasManager)))
                    .GetCanvas(typeof(SceneCanvas));
                // Without a loaded scene that has an Animation component nothing plays.
                if (clSceneCanvas.CurrentScene != null && clSceneCanvas.CurrentScene.TryGetComponent(out Animation sceneAnimation))
                {
                    // Plays the clip by name on the scene's own Animation component.
                    sceneAnimation.Play(animationName);
                    Debug.Log(animationName + "  " + clSceneCanvas.CurrentScene.name);
                }
            }

            // The base OnEnter runs first, then the block moves on straight away without waiting
            // for the clip to end.
            base.OnEnter();
            Continue();
        }

        public override Color GetButtonColor()
        {
            return _color;
        }

        public override string GetSummary()
        {
            if (animationName != string.Empty)
            {
                // Yellow marks a command with a clip name, cyan an empty one labelled "empty".
                _color = Color.yellow;
                return animationName;
            }

            _color = Color.cyan;
            return "Пусто";
        }
        
        #endregion
    }
}
