/*
 * Fungus command that moves the scene currently shown on the SceneCanvas to the location state in
 * _sceneState. OnEnter looks up the SceneCanvas through the MainCanvasManager held by CoreCL, and
 * asks its current scene to change state. The block continues whether or not a scene is loaded; a
 * missing scene is only logged. GetSummary labels the command with the target state's type and id.
 */
using Fungus;
using PrivaVex.Canvases;
using PrivaVex.Gameplay;
using PrivaVex.Managers;
using UnityEngine;

namespace PrivaVex.Commands
{
    [CommandInfo("CL custom commands", "Go To Next Location State", "Increase location scene state")]
    [AddComponentMenu("")]
    [ExecuteInEditMode]
    public class GoToNextLocationState : Command
    {
        [SerializeField] private SceneStateData _sceneState;

        /// <summary>
        /// Gives other code read access to the target state set in the inspector.
        /// </summary>
        public SceneStateData SceneState => _sceneState;

        private Color32 _color = new(70, 150, 40, 255);

        #region Overrides of Command

        public override void OnEnter()
        {
            var clSceneCanvas =
                (SceneCanvas)((MainCanvasManager)CoreCL.Instance.GetManager(typeof(MainCanvasManager)))
                .GetCanvas(typeof(SceneCanvas));
            // With no scene loaded the state change is skipped, yet the block still continues, so
            // the flow never stalls here.
            if (clSceneCanvas.CurrentScene != null)
            {
                Debug.Log("Location state update");
                clSceneCanvas.CurrentScene.GoToNextLocationState(_sceneState);

                Continue();
            }
            else
            {
                Debug.Log("Location scene not found");
                Continue();
            }
        }

        #endregion

        public override string GetSummary()
        {
            if (_sceneState != null)
            {
                _color = new Color32(30, 200, 100, 255);
                // The label is "change scene state to" followed by SceneType_StateId, so a state
                // of type A with id 2 reads "..._A_2".
                return $"Смена состояния сцены на {_sceneState.SceneType}_{_sceneState.StateId}";
            }

            _color = new Color32(30, 150, 100, 255);
            return "Пусто";
        }
    }
}
