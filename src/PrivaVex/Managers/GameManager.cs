/*
 * Drives the game through a Fungus flowchart on the same GameObject. Init stores the Flowchart and
 * starts a coroutine that waits for the core's GameReady flag. That coroutine caches
 * MainCanvasManager, writes SelectedClass, sends LoadGame and collects the Block components sorted
 * by name. Variable writes and messages go through coroutines that wait for GameReady, so early
 * calls are held back until the game is ready. Scene and minigame loads are passed to
 * MainCanvasManager. Star totals go to the core, and a certificate tier goes to WebManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fungus;
using PrivaVex.Data;
using UnityEngine;
using Random = UnityEngine.Random;

namespace PrivaVex.Managers
{
    public class GameManager : ManagerCL
    {
        public MainCanvasManager _canvasManager;

        public Flowchart mainFlowchart;

        public string currentMinigameBlock;

        public bool activeComics;

        public int totalStars;

        public readonly List<Block> blocks = new List<Block>();
        
        /// <summary>
        /// Star thresholds per certificate tier; CertificateLinkID returns the highest index whose
        /// threshold totalStars reaches.
        /// </summary>
        [SerializeField]
        private int[] _minStarsPoints = new []{5,8,11,14};
        public override IEnumerator Init(CoreCL core)
        {
            // Assigned before the first yield, so mainFlowchart is available as soon as Init
            // starts.
            mainFlowchart = GetComponent<Flowchart>();
            yield return base.Init(core);
            InitializeGame();
        }

        private void InitializeGame() => StartCoroutine(StartGameWhenReady());

        /// <summary>
        /// Starts the trainer chosen after the game was ready, as the trainer buttons do.
        /// </summary>
        internal override IEnumerator StartManager()
        {
            yield return base.StartManager();
            // The variable receives the enum member's name as a string.
            SetFungusVariable("SelectedClass", CoreCL.Instance.selectedClass.ToString());
            SendFungusMessage("LoadGame");
        }

        public void LoadScene(SceneData data, Action onComplete) =>
            _canvasManager.CreateScene(data, onComplete);

        public void LoadMiniGame(MinigameData data, Action onComplete) => 
            _canvasManager.CreateMinigame(data, onComplete);

        public void RestartCurrentLevel(Action onComplete)
        {
            // Does nothing when the stored block name is the empty string. Otherwise it stops
            // every executing block, reruns the stored block from the start and then calls
            // onComplete; onComplete is not called in the empty case.
            if (currentMinigameBlock != string.Empty)
            {
                foreach (var runningBlock in mainFlowchart.GetExecutingBlocks())
                {
                    runningBlock.Stop();
                }
                
                mainFlowchart.ExecuteBlock(currentMinigameBlock);
                
                onComplete.Invoke();
            }
        }

        private void GetAllBlocks()
        {
            // Fungus blocks are components on this GameObject. An ordinal sort orders them by
            // character code, so "B" comes before "a"; DebugCanvasManager builds its button list
            // in this order.
            blocks.AddRange(GetComponents<Block>());
            blocks.Sort((p1,p2) => String.Compare(p1.BlockName,p2.BlockName, StringComparison.Ordinal));
        }

        public void LoadSpecificBlock(string blockName, bool stopBlocks, Action onBlockFinished = null)
        {
            if (stopBlocks)
            {
                // Stops every collected block except the one being started. This list is filled
                // only after GameReady, so before that nothing is stopped.
                foreach (var block in blocks)
                {
                    if (block.BlockName != blockName)
                    {
                        block.Stop();
                    }
                }
            }
            
            // The block is looked up on the Flowchart by name and executed from command index 0 as
            // a coroutine; onBlockFinished is handed to Fungus's Execute.
            StartCoroutine( GetComponent<Flowchart>().FindBlock(blockName).Execute(0, onBlockFinished));
        }

        public void AssignCurrentBlock(string blockName)
        {
            currentMinigameBlock = blockName;
        }

        public void StopAllBlocks()
        {
            // Acts only when the selected class is classSelector, and then only sends the
            // SkipEveryWait message; no block is stopped directly here.
            if (CoreCL.Instance.selectedClass == TrainerNames.classSelector)
            {
                SendFungusMessage("SkipEveryWait");
            }
        }

        public void AddStars(int value)
        {
            // The core receives the running total, not the increment. For example, AddStars(3)
            // after 6 stars reports 9.
            totalStars += value;
            CoreCL.Instance.ChangeScore(totalStars);
            var webAPI = (WebManager)CoreCL.Instance.GetManager(typeof(WebManager));
            webAPI.SetCertificateUrl(CertificateLinkID());
        }

        private int CertificateLinkID()
        {
            int minIndex = 0;
            // Keeps the last index whose threshold is met. For example, 9 stars meets 5 and 8 and
            // returns 1; 3 stars meets none and returns 0, the same as 5 to 7 stars.
            for (int i = 0; i < _minStarsPoints.Length; i++)
            {
                if (totalStars >= _minStarsPoints[i])
                {
                    minIndex = i;
                }
            }

            return minIndex;
        }

        internal void EndGame()
        {
            // Maps junior, middle and senior to End1, End2 and End3; any other selected class
            // sends no message.
            switch (CoreCL.Instance.selectedClass)
            {
                case TrainerNames.junior:
                    SendFungusMessage("End1");
                    break;
                case TrainerNames.middle:
                    SendFungusMessage("End2");
                    break;
                case TrainerNames.senior:
                    SendFungusMessage("End3");
                    break;
            }
        }

        private IEnumerator StartGameWhenReady()
        {
            // Polls once per frame until the core reports the game ready.
            while (!CoreCL.Instance.GameReady)
                yield return null;
            
            _canvasManager = (MainCanvasManager)CoreCL.Instance.GetManager(typeof(MainCanvasManager));
            SetFungusVariable("SelectedClass",CoreCL.Instance.selectedClass.ToString());
            
            SendFungusMessage("LoadGame");
                
            // The only call that fills the blocks list, so it stays empty until the game is ready.
            GetAllBlocks();
        }
        
        /// <summary>
        /// Sets a fungus varible. It waits before the game is ready.
        /// </summary>
        /// <param name="varName">Name of the variable</param>
        /// <param name="value">Value of the variable</param>
        /// <param name="onVariableSet">What to do after the varible has been set</param>
        internal void SetFungusVariable(string varName, object value,Action onVariableSet = null)
        {
            // Each call starts its own coroutine, and the local function captures varName, value
            // and the callback. onVariableSet runs only after the assignment, once the game is
            // ready.
            StartCoroutine(SetWhenReady());
            
            IEnumerator SetWhenReady()
            {
                yield return WaitForGameReady();
                mainFlowchart.GetVariable(varName).Apply(SetOperator.Assign,value);
                onVariableSet?.Invoke();
            }
            
        }
        
        /// <summary>
        /// Sets a fungus varible immediately.
        /// </summary>
        /// <param name="varName">Name of the variable</param>
        /// <param name="value">Value of the variable</param>
        internal void SetFungusVariableImmediately(string varName, object value)
        {
            // Writes at once without waiting for GameReady; it needs mainFlowchart, which Init
            // assigns.
            mainFlowchart.GetVariable(varName).Apply(SetOperator.Assign,value);
        }

        internal void SendFungusMessage(string message)
        {
            // Like SetFungusVariable, the message is held back in a coroutine until the game is
            // ready.
            StartCoroutine(SendWhenReady());
            
            IEnumerator SendWhenReady()
            {
                yield return WaitForGameReady();
                mainFlowchart.SendFungusMessage(message);
            }
        }
    }
}
