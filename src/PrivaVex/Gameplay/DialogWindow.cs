/*
 * Extends the Fungus say dialog with a back button that rewinds the running block to an earlier
 * Say, show and hide animations, title placement and a tint for the character backdrop. While
 * enabled, the dialog listens to command signals to remember the current block and index. It uses
 * them to enable the back button only when an earlier Say exists. A press first finishes any text
 * still being typed. A later press restarts the block at the previous Say, and it also rewinds the
 * location state when a GoToNextLocationState command sits in between. Show and hide share one
 * coroutine slot.
 */
using DG.Tweening;
using Fungus;
using PrivaVex.Canvases;
using PrivaVex.Commands;
using PrivaVex.Managers;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace PrivaVex.Gameplay
{
    public class DialogWindow : SayDialog
    {
        #region Variables

        [SerializeField] private Vector3 titlePosLeft;
        [SerializeField] private Vector3 titlePosRight;
        [SerializeField] private Image _characterBackImage;
        [SerializeField] private Button _goToPrevDialogButton;

        private Coroutine _dialogWindowCoroutine;
        private int _currentCommandIndex;
        private Block _currentBlock;
        #endregion Variables


        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
            if (_goToPrevDialogButton != null)
            {
                // The listener is added once in Start, not in OnEnable, so enabling the window
                // again does not add duplicates.
                _goToPrevDialogButton.onClick.AddListener(MoveBackInCommandSequence);
            }
        }

        private void OnEnable()
        {
            // The subscription is tied to OnEnable and OnDisable, so a disabled window stops
            // tracking commands.
            BlockSignals.OnCommandExecute += BlockSignals_OnCommandExecute;
        }

        private void OnDisable()
        {
            BlockSignals.OnCommandExecute -= BlockSignals_OnCommandExecute;
        }

        /// <summary>
        /// Checking when the back button is needed
        /// </summary>
        /// <param name="block"></param>
        /// <param name="command"></param>
        /// <param name="commandIndex"></param>
        /// <param name="maxCommandIndex"></param>
        private void BlockSignals_OnCommandExecute(Block block, Command command, int commandIndex, int maxCommandIndex)
        {
            _currentBlock = block;
            _currentCommandIndex = commandIndex;
            if (_goToPrevDialogButton != null)
            {
                // The search starts one before the executing command, so the Say now shown is
                // excluded. At index 0 the helper gets -1 and returns -1, which disables the
                // button.
                if (FindPreviousCommandOfType<Say>(commandIndex - 1, block.CommandList) != -1)
                {
                    _goToPrevDialogButton.interactable = true;
                }
                else
                {
                    _goToPrevDialogButton.interactable = false;
                }
            }
        }

        private void MoveBackInCommandSequence()
        {
            // The first press while the writer is still typing only completes the current line.
            if (!writer.IsWaitingForInput)
            {
                //if typing words, cancel writing and write everything to the screen
                writer.OnNextLineEvent();
                return;
            }
            if (_currentCommandIndex >= 0)
            {
                int previousIndex = _currentCommandIndex - 1;
                int sayCommandIndex, goToNextLocationStateCommandIndex;
                // When the command just before is a state change, the Say before it belongs to an
                // earlier location state, so that state has to be restored as well.
                if (_currentBlock.CommandList[previousIndex] is GoToNextLocationState)
                {
                    sayCommandIndex = FindPreviousCommandOfType<Say>(previousIndex - 1, _currentBlock.CommandList); //say before command GoToNextLocationAppearance
                    var stateCommand = (GoToNextLocationState)_currentBlock.CommandList[previousIndex];
                    // For the end state, the state is set directly to HillLastReplic and the block
                    // restarts at the preceding Say.
                    if (stateCommand.SceneState.StateId == (int)SceneStateNumber.SceneTheEnd) //last notation on hill
                    {
                        CrutchForGoToNextLocationStateCommand(new SceneStateData { SceneType = stateCommand.SceneState.SceneType, StateId = (int)SceneStateNumber.HillLastReplic });
                        _currentBlock.Stop();
                        _currentBlock.StartExecution(sayCommandIndex);
                        return;
                    }
                    // Otherwise the block jumps to an earlier state command, which reapplies the
                    // earlier state, and then restarts at the Say.
                    goToNextLocationStateCommandIndex = FindPreviousCommandOfType<GoToNextLocationState>(previousIndex - 1, _currentBlock.CommandList);
                    if (goToNextLocationStateCommandIndex != -1)
                    {
                        _currentBlock.JumpToCommandIndex = goToNextLocationStateCommandIndex;
                        BlockSignals.CommandExecuteHandler handler = null;
                        // The handler is one-shot. For example, commands [0 State, 1 Say, 2 Say, 3
                        // State, 4 Say] at index 4 give sayCommandIndex 2 and a jump to 0. When
                        // command 0 signals, the block restarts at 2 and the handler removes
                        // itself after any first signal.
                        handler = (block, command, commandIndex, maxCommandIndex) =>
                        {
                            //commandIndex- current index
                            if (commandIndex == goToNextLocationStateCommandIndex)
                            {
                                _currentBlock.Stop();
                                _currentBlock.StartExecution(sayCommandIndex);
                            }
                            BlockSignals.OnCommandExecute -= handler;
                        };
                        BlockSignals.OnCommandExecute += handler;
                    }
                    return;
                }
                // If the previous command is neither a state change nor a Say, the press does
                // nothing.
                if (_currentBlock.CommandList[previousIndex] is Say)
                {
                    _currentBlock.Stop();
                    _currentBlock.StartExecution(previousIndex);
                }
            }
        }

        private void CrutchForGoToNextLocationStateCommand(SceneStateData sceneState)
        {
            // The scene canvas is found through the core manager registry, and the state change is
            // skipped when no scene is loaded.
            var sceneCanvas = (SceneCanvas)((MainCanvasManager)CoreCL.Instance.GetManager(typeof(MainCanvasManager))).GetCanvas(typeof(SceneCanvas));
            if (sceneCanvas.CurrentScene != null)
            {
                sceneCanvas.CurrentScene.GoToNextLocationState(sceneState);
            }
        }

        /// <summary>
        /// The backward scan includes currentIndex itself and returns -1 for a negative start or
        /// when nothing matches.
        /// </summary>
        private int FindPreviousCommandOfType<T>(int currentIndex, List<Command> commands)
        {
            if (currentIndex < 0)
            {
                return -1;
            }

            for (int i = currentIndex; i >= 0; i--)
            {
                if (commands[i] is T)
                {
                    return i;
                }
            }

            return -1;
        }

        internal void TitlePositionChange(string charName, Color textColor, bool left)
        {
            if (NameText.text != charName)
            {
                NameText.text = charName;
            }
            // A left value of true selects titlePosRight, and false selects titlePosLeft.
            var titlePos = left ? (Vector2)titlePosRight : (Vector2)titlePosLeft;
            // The position and the NameText.Read call happen only when the anchored position
            // actually changes.
            if (nameTextGO.GetComponent<RectTransform>().anchoredPosition != titlePos)
            {
                nameTextGO.GetComponent<RectTransform>().anchoredPosition = titlePos;
                NameText.Read();
            }
        }

        internal void ShowDialogWindow(Action onComplete)
        {
            // Stopping the running animation coroutine keeps an earlier show or hide from later
            // overriding the CanvasGroup state.
            if (_dialogWindowCoroutine != null)
            {
                StopCoroutine(_dialogWindowCoroutine);
            }
            _dialogWindowCoroutine = StartCoroutine(ShowHideAnimation(true, onComplete));
        }

        internal void HideDialogWindow(Action onComplete)
        {
            if (_dialogWindowCoroutine != null)
            {
                StopCoroutine(_dialogWindowCoroutine);
            }
            _dialogWindowCoroutine = StartCoroutine(ShowHideAnimation(false, onComplete));
        }

        IEnumerator ShowHideAnimation(bool enable, Action onComplete)
        {
            // The callback runs at once, before the clip plays.
            onComplete();
            string animName = enable ? "DialogWindowAppear" : "DialogWindowDisappear";
            GetComponent<Animation>().Play(animName);
            // The clip length and then one end of frame pass before interactivity changes, so
            // input follows the animation's end.
            yield return new WaitForSeconds(GetComponent<Animation>().GetClip(animName).length);
            yield return new WaitForEndOfFrame();
            if (TryGetComponent(out CanvasGroup cg))
            {
                if (enable)
                {
                    cg.interactable = true;
                    cg.blocksRaycasts = true;
                }
                else
                {
                    cg.interactable = false;
                    cg.blocksRaycasts = false;
                }
            }
        }

        public void ChangeCharacterBackColor(Color color)
        {
            if (_characterBackImage != null)
            {
                _characterBackImage.color = color;
            }
        }
    }
    /// <summary>
    /// Pairs a scene type with a state id, as passed to a scene's GoToNextLocationState.
    /// </summary>
    [Serializable]
    public class SceneStateData
    {
        public SceneStateId SceneType;
        public int StateId;
    }
}
