/*
 * Fungus command that loads the minigame described by a MinigameData asset through the
 * GameManager. Before loading it stores the name of the block it runs in. It passes Continue as
 * the completion callback, so the block waits until loading is done. With no asset set it
 * continues at once.
 */
using Fungus;
using PrivaVex.Data;
using PrivaVex.Managers;
using UnityEngine;

namespace PrivaVex.Commands
{
    [CommandInfo("CL custom commands", "Load CL Minigame", "Load CL Minigame")]
    [AddComponentMenu("")]
    [ExecuteInEditMode]
    public class LoadMinigameCommand : Command
    {
        [SerializeField] private MinigameData data;

        #region Overrides of Command

        public override void OnEnter()
        {
            if (data)
            {
                var gameManager = (GameManager)CoreCL.Instance.GetManager(typeof(GameManager));
                // The calling block's name is stored first, so the GameManager knows which block
                // is running when the minigame loads.
                gameManager.AssignCurrentBlock(this.ParentBlock.BlockName);
                // Continue is the callback, so the next command runs only after the load reports
                // that it has finished.
                gameManager.LoadMiniGame(data, Continue);
            }
            else
            {
                Continue();
            }
        }

        /// <summary>
        /// Holds the colour chosen by GetSummary; GetButtonColor returns whichever value was set
        /// last.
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
                // The label is "loading scene: " followed by the asset's ObjectName.
                return "Загрузка сцены: " + data.ObjectName;
            }

            _color = new Color32(30, 150, 100, 255);
            return "Пусто";
        }

        #endregion
    }
}
