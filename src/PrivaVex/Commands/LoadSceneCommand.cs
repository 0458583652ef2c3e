/*
 * Fungus command that loads the scene described by a SceneData asset through the GameManager. It
 * first records the name of the calling block. Continue is the load's completion callback, so the
 * block stays on this command until the scene is in. An empty data slot makes it continue at once.
 */
using Fungus;
using PrivaVex.Data;
using PrivaVex.Managers;
using UnityEngine;

namespace PrivaVex.Commands
{
    [CommandInfo("CL custom commands", "Load CL scene", "Load CL scene")]
    [AddComponentMenu("")]
    [ExecuteInEditMode]
    public class LoadSceneCommand : Command
    {
        [SerializeField] private SceneData data;
        /// <summary>
        /// Read access to the scene asset set in the inspector.
        /// </summary>
        public SceneData Data => data;

        #region Overrides of Command

        public override void OnEnter()
        {
            if (data)
            {
                var gameManager = (GameManager)CoreCL.Instance.GetManager(typeof(GameManager));
                // The block name is stored before the load starts, so it is set whenever the load
                // calls back.
                gameManager.AssignCurrentBlock(this.ParentBlock.BlockName);
                gameManager.LoadScene(data, Continue);
            }
            else
            {
                Continue();
            }
        }

        /// <summary>
        /// Updated by GetSummary: bright green when a scene is set, darker when it is not.
        /// </summary>
        private Color32 _color = new(70, 150, 40, 255);

        public override Color GetButtonColor()
        {
            return _color;
        }

        public override string GetSummary()
        {
            if (data)
            {
                _color = new Color32(30, 200, 100, 255);
                return "Загрузка сцены: " + data.ObjectName;
            }

            _color = new Color32(30, 150, 100, 255);
            return "Пусто";
        }

        #endregion
    }
}
