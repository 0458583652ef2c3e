/*
 * Runs a grid-maze programming minigame: the user queues direction commands (Up, Right, Down,
 * Left, Do) into a reorderable list, and the check button expands them into one entry per step and
 * hands them to the spawned LabyrinthPlayer. The player walks the grid and reports back through
 * the FailedMoving and CorrectMoving callbacks. Init must run first: it gives each grid cell a
 * 1-based column/row position, spawns the player on the start cell and wires the buttons. Every
 * change to the command list is revalidated one frame later, which toggles the check button and,
 * within an attempt window, marks wrong commands. ShowRightAnswers rebuilds the solution's
 * commands one by one and plays them back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PrivaVex.Data;
using PrivaVex.Gameplay;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace PrivaVex.Minigames.elbetia.Labyrinth
{
    using Direction = global::Direction;

    public class LabyrinthManager : MinigameCl
    {
        /// <summary>
        /// Placeholder entries re-pinned to the first and last positions of the command list after
        /// every change, so added or dropped commands stay between them.
        /// </summary>
        [SerializeField] private Transform _emptyCommand;
        [SerializeField] private Transform _emptyEndCommand;
        /// <summary>
        /// Scene points whose world positions are copied into _prevPathLineRenderer; they are read
        /// again after each orientation change because the layout moves them.
        /// </summary>
        [SerializeField] private List<Transform> _prevPathPoints = new List<Transform>();
        /// <summary>
        /// Passed to every new command element; when set, ShowRightAnswers leaves the rebuilt
        /// commands' step counts as their Init made them.
        /// </summary>
        [SerializeField] private bool isJunior;

        [SerializeField] private GridLayoutGroup _grid;

        [SerializeField] private List<Button> directionButtons;
        [SerializeField] private Button checkButton;

        [SerializeField] private LabyrinthPlayer _playerPrefab;
        [SerializeField] private LabyrinthCodeElement _codeElementPrefab;
        [SerializeField] private Transform _codeElementParent;
        [SerializeField] private LineRenderer _lineRenderer;

        [SerializeField] private ScrollRect _scrollRect;
        [SerializeField] private ReorderableList _reorderableList;
        [SerializeField] private LineRenderer _prevPathLineRenderer;
        [SerializeField] private List<GameObject> _disabledObjectsWhenOpenRules = new List<GameObject>();

        /// <summary>
        /// Grid cells in hierarchy order; a cell's index here is what GetCellPositionByIndex turns
        /// into its position.
        /// </summary>
        private List<LabyrinthCell> _cells = new List<LabyrinthCell>();
        /// <summary>
        /// Shared scratch list: StartMoving fills it with one entry per step, so an element repeats
        /// once per step, while ShowHintsOnCommands fills it with one entry per element.
        /// </summary>
        private List<LabyrinthCodeElement> _codeElements = new List<LabyrinthCodeElement>();
        /// <summary>
        /// Commands the user added, in creation order; StartNewAttempt and ShowRightAnswers destroy
        /// exactly these.
        /// </summary>
        private List<LabyrinthCodeElement> _tempCodeElements = new List<LabyrinthCodeElement>();

        private ScrollSnap _scrollSnap;

        private LayerMask _wallsLayer;

        /// <summary>
        /// Set as a side effect of GetCellPositionByIndex during Init, then handed to each new
        /// command element.
        /// </summary>
        private int _columnsAmount;

        private LabyrinthPlayer _spawnedPlayer;

        private LabyrinthData _lbData;
        private LabyrinthCell _startCell;


        internal override void Init(MinigameData md)
        {
            base.Init(md);

            _wallsLayer = LayerMask.GetMask("Wall");

            _lbData = (LabyrinthData)md;

            _cells.Clear();
            // Drag-and-drop reorders go through the same next-frame validation as button clicks
            // and deletions.
            _reorderableList.OnElementDropped.AddListener(OnListChanged);

            // Cell i takes its position from its hierarchy index. If several cells are Start
            // cells, the last one found is kept, and SpawnPlayer only logs that case.
            for (var i = 0; i < _grid.GetComponentsInChildren<LabyrinthCell>().Length; i++)
            {
                var cell = _grid.GetComponentsInChildren<LabyrinthCell>()[i];
                _cells.Add(cell);
                cell.InitCell(GetCellPositionByIndex(i));
                if (cell.GetCellType().Equals(CellType.Start))
                {
                    _startCell = cell;
                }
            }

            // Must follow the cell loop: SpawnPlayer needs _startCell and throws without one.
            SpawnPlayer();
            InitializeButtons();

            if (_scrollRect != null)
            {
                _scrollSnap = _scrollRect.GetComponent<ScrollSnap>();
            }
            
            _mainParentAnimation.Play("MainParentShowAnimation");
            StartCoroutine(DrawPrevPathAfterShow());
        }

        IEnumerator DrawPrevPathAfterShow()
        {
            // Waits the clip's length plus 0.01 s so the points are read at their final positions.
            // The orientation handler is attached only from then on, and EndMinigame detaches it.
            var animationLength = _mainParentAnimation.GetClip("MainParentShowAnimation").length;
            yield return new WaitForSeconds(animationLength + 0.01f);
            DrawPrevPath();
            PrivaVex.Managers.ScreenOrientationChangeObserver.OnScreenOrientationChanged += OnScreenOrientationChanged;
        }

        private void OnScreenOrientationChanged(ScreenOrientation orientation)
        {
            StartCoroutine(RedrawPrevPathAfterLayout());
        }

        IEnumerator RedrawPrevPathAfterLayout()
        {
            // Gives the layout 0.1 s to rebuild for the new orientation before the world positions
            // are read again.
            yield return new WaitForSeconds(0.1f);
            DrawPrevPath();
        }

        protected override void EndMinigame()
        {
            PrivaVex.Managers.ScreenOrientationChangeObserver.OnScreenOrientationChanged -= OnScreenOrientationChanged;
            base.EndMinigame();
        }

        private void DrawPrevPath()
        {
            _prevPathLineRenderer.positionCount = _prevPathPoints.Count;
            for (int i = 0; i < _prevPathPoints.Count; i++)
            {
                _prevPathLineRenderer.SetPosition(i, _prevPathPoints[i].position);
            }
        }

        private void OnListChanged(ReorderableList.ReorderableListEventStruct arg0)
        {
            StartCoroutine(ValidateNextFrame());
        }

        IEnumerator ValidateNextFrame()
        {
            // Waits for the end of the frame so the hierarchy already reflects the drop, add or
            // deletion. The placeholders are re-pinned before the hint pass, which reads child
            // order.
            yield return new WaitForEndOfFrame();
            Debug.Log("Command list changed");
            _emptyCommand.SetAsFirstSibling();
            _emptyEndCommand.SetAsLastSibling();
            UpdateCheckButtonState();
            ShowHintsOnCommands();
        }

        protected override void ShowErrorDialog(Action callback = null)
        {
            // The passed callback is ignored: closing the error dialog always starts a new
            // attempt.
            base.ShowErrorDialog(StartNewAttempt);
        }

        private void StartNewAttempt()
        {
            // Removes every user command and resets the player's line and position. With no Do
            // command left, UpdateCheckButtonState disables the check button unless the answer
            // threshold has been reached.
            foreach (var codeElement in _tempCodeElements)
            {
                codeElement.OnCodeElementDeleted -= OnCodeElementDestroyed;
                codeElement.OnCodeElementStepsChanged -= OnCodeElementUpdated;
                Destroy(codeElement.gameObject);
            }

            _tempCodeElements.Clear();
            _spawnedPlayer.RefreshLines();
            UpdateCheckButtonState();
        }

        private void SpawnPlayer()
        {
            if (_cells.FindAll(x => x.GetCellType().Equals(CellType.Start)).Count > 1)
            {
                Debug.LogError("There are more that 1 start cell on labirint. Check prefab's grid!");
            }

            if (_startCell == null)
            {
                throw new Exception("There is no start cell on labirint. Check prefab's grid!");
            }

            // The player is parented to the start cell, which LabyrinthPlayer.Init records as the
            // parent it resets to.
            _spawnedPlayer = Instantiate(_playerPrefab, _startCell.transform);
            _spawnedPlayer.Init(this, _startCell.GetCellPosition(), _lineRenderer);
        }

        private void InitializeButtons()
        {
            checkButton.onClick.AddListener(StartMoving);
            checkButton.interactable = false;
            // Button order fixes the command: 0 Up, 1 Right, 2 Down, 3 Left, 4 Do, and any further
            // button keeps Up. direction is declared inside the loop, so each listener captures
            // its own value.
            for (int i = 0; i < directionButtons.Count; i++)
            {
                var direction = Direction.Up;
                if (i == 0)
                {
                    direction = Direction.Up;
                }
                else if (i == 1)
                {
                    direction = Direction.Right;
                }
                else if (i == 2)
                {
                    direction = Direction.Down;
                }
                else if (i == 3)
                {
                    direction = Direction.Left;
                }
                else if (i == 4)
                {
                    direction = Direction.Do;
                }

                directionButtons[i].onClick.AddListener(() => ClickDirectionButton(direction));
            }
        }

        #region RULES

        protected override void ShowRules()
        {
            base.ShowRules();
            foreach (var go in _disabledObjectsWhenOpenRules)
            {
                go.SetActive(false);
            }

            // The player is hidden together with the listed objects while the rules are open;
            // HideRules reverses both.
            _spawnedPlayer.Hide();
        }

        protected override void HideRules()
        {
            base.HideRules();
            foreach (var go in _disabledObjectsWhenOpenRules)
            {
                go.SetActive(true);
            }

            _spawnedPlayer.Show();
        }

        #endregion

        private void ClickDirectionButton(Direction dir)
        {
            // New commands are appended under the list parent, so they land at the end of the
            // on-screen order before the end placeholder is re-pinned.
            var codeElement = Instantiate(_codeElementPrefab, _codeElementParent);
            codeElement.gameObject.name = "Dir:" + dir;
            codeElement.Init(dir, _columnsAmount, isJunior);
            _tempCodeElements.Add(codeElement);
            codeElement.OnCodeElementDeleted += OnCodeElementDestroyed;
            codeElement.OnCodeElementStepsChanged += OnCodeElementUpdated;

            if (_scrollSnap != null)
            {
                StartCoroutine(UpdateSnapping());
            }

            // Runs the same next-frame validation as a drop; the event data is never read.
            OnListChanged(new ReorderableList.ReorderableListEventStruct());
        }

        private void OnCodeElementUpdated(LabyrinthCodeElement e)
        {
            ShowHintsOnCommands();
        }

        private void OnCodeElementDestroyed(LabyrinthCodeElement codeElement)
        {
            codeElement.OnCodeElementDeleted -= OnCodeElementDestroyed;
            codeElement.OnCodeElementStepsChanged -= OnCodeElementUpdated;
            _tempCodeElements.Remove(codeElement);
            OnListChanged(new ReorderableList.ReorderableListEventStruct());
        }

        private void UpdateCheckButtonState()
        {
            // Once the attempt count reaches the answer threshold, the button keeps whatever state
            // it has.
            if (_currentAttempt >= _data.AttemptsToShowRightAnswersAndEndMG)
            {
                return;
            }

            // The check button is usable only when at least one added command is a Do; order and
            // step counts are not checked here.
            var state = _tempCodeElements.Any(x =>
            {
                var data = x.GetCurrentData();
                return data.dir == Direction.Do;
            });
            checkButton.interactable = state;
        }

        public void ScrollToElement(LabyrinthCodeElement codeElement, bool needToHighlight = false)
        {
            _scrollSnap.enabled = true;
            // The index follows the commands' order on screen, shifted by one because the empty
            // placeholder command occupies the first screen.
            _scrollSnap.ChangeScreen(_codeElementParent.GetComponentsInChildren<LabyrinthCodeElement>().ToList().IndexOf(codeElement) + 1);
            if (needToHighlight)
            {
                if (_tempCodeElements.Contains(codeElement))
                {
                    Debug.Log($"Нужно подсветить элемент {codeElement.gameObject.name}");
                    codeElement.HighlightCurrentElement(true);
                }
                else
                {
                    Debug.Log($"Нужно подсветить элемент {codeElement.gameObject.name} но он не найден в коллекции");
                }
            }

            // Snapping stays on only for the 0.3 s the jump needs, then turns off so the list
            // scrolls freely.
            StartCoroutine(MakeScrollSnapDisabled());
        }

        private void StartMoving()
        {
            // активируем блокировщик нажатий
            TurnOnClickBlocker();

            checkButton.interactable = false;

            // Expands the list per step in on-screen order, keeping _codeElements parallel to
            // directions so step i can highlight its own command. For example, Right×2, Down×1,
            // Do×1 gives directions [Right, Right, Down, Do] and elements [e0, e0, e1, e2].
            _codeElements.Clear();
            var directions = new List<Direction>();
            var elements = _codeElementParent.GetComponentsInChildren<LabyrinthCodeElement>();
            foreach (var e in elements)
            {
                var data = e.GetCurrentData();
                for (int i = 0; i < e.GetCurrentData().stepsAmount; i++)
                {
                    directions.Add(data.dir);
                    _codeElements.Add(e);
                }
            }

            // The click blocker turned on above is turned off only by FailedMoving or
            // CorrectMoving.
            _spawnedPlayer.StartMoving(directions, _lbData.RightCommands.ToDirectionList(), _codeElements, FailedMoving,
                CorrectMoving);
        }

        private void ShowHintsOnCommands()
        {
            // Hints are shown only for attempts from AttemptsToShowHints up to, but not including,
            // AttemptsToShowRightAnswersAndEndMG.
            if (_currentAttempt < _data.AttemptsToShowHints || _currentAttempt >= _data.AttemptsToShowRightAnswersAndEndMG)
            {
                return;
            }
            
            _codeElements.Clear();
            // Here the list holds one entry per command element in screen order, replacing the
            // per-step list StartMoving built.
            _codeElements = _codeElementParent.GetComponentsInChildren<LabyrinthCodeElement>().ToList();
            
            var rightCommands = _lbData.RightCommands.ToDirectionList();
            var commands = _codeElements.ToDirectionList();

            // stepsChecker counts steps across all commands, so each step is compared with the
            // solution at the same step index. For the solution [Right, Right, Down] against
            // Right×2 then Up×1, the first command's two steps match and its highlight is cleared.
            // The third step, Up, differs from Down, so the second command and every later one are
            // marked as errors.
            var stepsChecker = 0;
            for (var i = 0; i < _codeElements.Count; i++)
            {
                for (var j = 0; j < _codeElements[i].GetCurrentData().stepsAmount; j++)
                {
                    // Having more steps than the solution marks the rest as errors too.
                    if (stepsChecker >= rightCommands.Count)
                    {
                        ShowCommandsAreError(i);
                        return;
                    }
                    if (commands[stepsChecker] != rightCommands[stepsChecker])
                    {
                        ShowCommandsAreError(i);
                        return;
                    }

                    stepsChecker++;
                }

                _codeElements[i].HighlightCurrentElement(false);
            }
        }

        private void ShowCommandsAreError(int fromIndex)
        {
            for (int j = fromIndex; j < _codeElements.Count; j++)
            {
                _codeElements[j].ErrorCurrentElement();
            }
        }

        protected override IEnumerator ShowRightAnswers()
        {
            // Disables further input and removes the user's commands, then re-adds each solution
            // command through ClickDirectionButton at 0.8 s intervals and plays them back one
            // second after the last.
            UnsubscribeButtons();
            _reorderableList.OnElementDropped.RemoveListener(OnListChanged);
            _spawnedPlayer.RefreshLines();

            foreach (var codeElement in _tempCodeElements)
            {
                codeElement.OnCodeElementDeleted -= OnCodeElementDestroyed;
                codeElement.OnCodeElementStepsChanged -= OnCodeElementUpdated;
                Destroy(codeElement.gameObject);
            }

            var delay = new WaitForSeconds(0.8f);
            yield return delay;

            _tempCodeElements.Clear();
            _codeElements.Clear();

            foreach (var dir in _lbData.RightCommands)
            {
                ClickDirectionButton(dir.dir);
                
                // In junior mode the step count set by the element's own Init is left as it is.
                if (!isJunior)
                {
                    _tempCodeElements.Last().SetStepsCountManual(dir.stepsAmount);
                }
                yield return delay;
            }

            yield return new WaitForSeconds(1);
            StartMoving();
        }

        private void UnsubscribeButtons()
        {
            checkButton.onClick.RemoveAllListeners();
            checkButton.interactable = false;
            foreach (var button in directionButtons)
            {
                button.onClick.RemoveAllListeners();
            }
        }

        private void CorrectMoving()
        {
            TurnOffClickBlocker();

            InformCorrection();
            EndMinigame();
        }

        /// <summary>
        /// The column count is the grid width divided by one cell plus spacing, recomputed on every
        /// call. For width 500, cell 90 and spacing 10 there are 5 columns, so index 7 maps to
        /// column 7 % 5 + 1 = 3 and row 7 / 5 + 1 = 2. A width under one cell pitch gives 0
        /// columns, and the integer division then throws.
        /// </summary>
        private Vector2 GetCellPositionByIndex(int index)
        {
            var rect = _grid.GetComponent<RectTransform>();
            _columnsAmount = Mathf.FloorToInt(rect.rect.width / (_grid.cellSize.x + _grid.spacing.x));

            var yPos = index / _columnsAmount + 1;

            var result = new Vector2((index % _columnsAmount) + 1, yPos);
            return result;
        }

        /// <summary>
        /// Returns null for positions with no cell, which LabyrinthPlayer treats as leaving the
        /// grid.
        /// </summary>
        public LabyrinthCell GetCellByPosition(Vector2 pos) => _cells.Find(x => x.GetCellPosition() == pos);

        private void FailedMoving()
        {
            TurnOffClickBlocker();

            // The attempt count rises before UpdateCheckButtonState runs, so reaching the answer
            // threshold here leaves the check button disabled by StartMoving.
            IncreaseAttempt();
            InformError();
            UpdateCheckButtonState();
        }

        IEnumerator UpdateSnapping()
        {
            _scrollSnap.enabled = true;
            yield return new WaitForEndOfFrame();
            // Snaps to the newest element after the layout has added it for this frame, one screen
            // past the placeholder; snapping is switched off again so the user can scroll freely.
            _scrollSnap.ChangeScreen(_tempCodeElements.Count);
            yield return new WaitForSeconds(0.3f);
            _scrollSnap.enabled = false;
        }

        IEnumerator MakeScrollSnapDisabled()
        {
            yield return new WaitForSeconds(0.3f);
            _scrollSnap.enabled = false;
        }
    }
}
