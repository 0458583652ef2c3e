/*
 * Runs a matching quiz in which each answer group supplies one selected button. Once every group
 * has a selection, a chain of line segments joins those buttons, and the create button on the last
 * button's control accepts it. Accepted chains lock their buttons and gain a delete button.
 * Checking is enabled when the accepted chain count equals the first group's button count.
 * Checking colours each chain by whether all its buttons share one correspondence, then clears the
 * board and moves on. _currentCreatedChain, _chains and _currentChainControl are shared across
 * selection, drawing, accepting and deleting, so those steps must keep them in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PrivaVex.Data;
using PrivaVex.Managers;
using PrivaVex.Minigames.elbetia.ProcessesMinigame;
using PrivaVex.Minigames.elbetia.ProcessesProperties;
using PrivaVex.Minigames.QuizBase;
using UnityEngine;
using UnityEngine.Serialization;
using Debug = UnityEngine.Debug;

namespace PrivaVex.Minigames.elbetia.GroupProcessesMinigame
{
    public class GroupProcessesMinigame : QuizMinigame
    {
        [SerializeField] private Transform _answerGroupContainer;
        [SerializeField] private Transform _chainsContainer;
        
        /// <summary>
        /// When this list is non-empty, these holders are used as they are, and no prefabs are
        /// instantiated from the question's groups.
        /// </summary>
        [Header("Need to feel if AnswerGroups is on scene already")]
        [SerializeField] private List<AnswerGroupHolder> _onSceneAnswerGroups = new List<AnswerGroupHolder>();
        /// <summary>
        /// Looked up by comparing each control's AnswerButton to the last selected button, so every
        /// button that can end a chain needs an entry here.
        /// </summary>
        [SerializeField] private List<ChainControlButtons> _chainControls = new List<ChainControlButtons>();
        
        [Header("Prefabs")]
        [SerializeField] private AnswerGroupHolder _answerGroupPrefab;
        [SerializeField] private LineChainDrawer _chainDrawerPrefab;

        /// <summary>
        /// The first holder's ButtonsCount sets how many accepted chains are needed before the
        /// check button is enabled.
        /// </summary>
        private List<AnswerGroupHolder> _groupHolders = new List<AnswerGroupHolder>();
        /// <summary>
        /// Accepted chains; DeleteChain removes them, and RefreshButtons drains the list after a
        /// check.
        /// </summary>
        private List<LongChainData> _chains = new List<LongChainData>();
        /// <summary>
        /// The chain being drawn from the current selections; AcceptChain replaces it with a new
        /// instance, so accepted chains keep their own nodes.
        /// </summary>
        private LongChainData _currentCreatedChain = new LongChainData();
        /// <summary>
        /// Control whose create button is currently shown, or null when none is.
        /// </summary>
        private ChainControlButtons _currentChainControl;

        private GroupProcessesData _mgData;
        private QuestionWithCorrespondence _currentQuestion;

        internal override void Init(MinigameData md)
        {
            base.Init(md);
            _mgData = (GroupProcessesData)md;
            // The check button stays disabled until AcceptChain or DeleteChain finds that the
            // chain count matches the button count.
            _checkAnswerButton.onClick.AddListener(() => StartCoroutine(CheckAnswers()));
            _checkAnswerButton.interactable = false;

            // Groups are built once in Init; when none are placed in the scene they come from the
            // first stage's question, since StartRound has not set the current one yet.
            CreateAnswerGroups();
        }

        public override void StartMinigame()
        {
            // StartRound runs here only if gameStarted was false before the base call.
            var firstStart = !gameStarted;
            base.StartMinigame();
            if (firstStart) StartRound();
        }

        protected override bool StartRound()
        {
            // If the base refuses to start a round, the current question and the click blocker are
            // left as they were.
            if (base.StartRound() == false) return false;
            _currentQuestion = _mgData.Questions[_currentStage];
            TurnOffClickBlocker();
            return true;
        }

        private IEnumerator CheckAnswers()
        {
            // Delete buttons are hidden before evaluation so chains cannot be removed while the
            // results are on screen.
            TurnOnClickBlocker();
            _checkAnswerButton.interactable = false;
            foreach (ChainControlButtons chainControl in _chainControls)
            {
                chainControl.HideDeleteButton();
            }
            // Every chain is evaluated without stopping at the first failure, so each one gets its
            // colour; any wrong chain sets ThereIsWrongAnswers.
            foreach (LongChainData longChain in _chains)
            {
                if (LongChainIsCorrect(longChain) == false)
                {
                    ThereIsWrongAnswers = true;
                }
            }

            // The two-second pause keeps the right and wrong colours visible before the board is
            // cleared.
            yield return new WaitForSeconds(2);
            RefreshButtons();
            TurnOffClickBlocker();
            StartNextRound();
        }

        private void RefreshButtons()
        {
            // DeleteChain removes its argument from _chains, so this loop drains the list by
            // always taking the first item; a foreach over _chains would fail on modification.
            while (_chains.Count > 0)
            {
                DeleteChain(_chains[0]);
            }
            
            foreach (AnswerGroupHolder answerGroupHolder in _groupHolders)
            {
                answerGroupHolder.Refresh();
            }
        }

        /// <summary>
        /// Uses the chain's leftmost button to pick the correspondence whose answers contain its
        /// text. Every node must then have both ends in that same set. For example, with the set
        /// {A, B, C}, the chain A–B, B–D fails because D is outside it. The result is shown as a
        /// symbol on the start button and as a right or wrong colour on all segments and buttons.
        /// </summary>
        private bool LongChainIsCorrect(LongChainData chain)
        {
            AnswerButton chainStartPoint = chain.GetStartPoint();
            
            Debug.Log($"===ПРОВЕРКА ЦЕПОЧКИ===");
            Debug.Log($"Start point: {chainStartPoint.AnswerText}");
            StringCorrespondence correspondence =
                _currentQuestion.Corespondences.Find(x => x.CorrespondenceAnswers.Contains(chainStartPoint.AnswerText));
            
            bool chainIsCorrect = true;

            foreach (ChainNodeData chainNode in chain.Chains)
            {
                bool nodeIsRight = true;
                if (correspondence.CorrespondenceAnswers.Contains(chainNode.FirstPoint.AnswerText) == false)
                {
                    nodeIsRight = false;
                }
                if (correspondence.CorrespondenceAnswers.Contains(chainNode.SecondPoint.AnswerText) == false)
                {
                    nodeIsRight = false;
                }

                chainIsCorrect &= nodeIsRight;
            }

            chainStartPoint.ShowCorrectionSymbol(chainIsCorrect);
            
            Color chainColor = chainIsCorrect ? _mgData.RightColor : _mgData.WrongColor;
            foreach (ChainNodeData chainNode in chain.Chains)
            {
                chainNode.ChainDrawer.SetColor(chainColor);
                if (chainIsCorrect)
                {
                    chainNode.FirstPoint.ShowButtonIsRight(false);
                    chainNode.SecondPoint.ShowButtonIsRight(false);
                }
                else
                {
                    chainNode.FirstPoint.ShowButtonIsWrong(false);
                    chainNode.SecondPoint.ShowButtonIsWrong(false);
                }
            }

            return chainIsCorrect;
        }

        /// <summary>
        /// Builds the group list once; later calls return at the guard, so groups are reused across
        /// rounds.
        /// </summary>
        private void CreateAnswerGroups()
        {
            if (_groupHolders.Count != 0) return;
            if (_onSceneAnswerGroups.Count != 0)
            {
                _groupHolders.AddRange(_onSceneAnswerGroups);
                foreach (var g in _groupHolders)
                {
                    g.Initialize();
                    g.OnAnswerButtonSelectedInGroup += OnAnswerSelected;
                }
            }
            else
            {
                foreach (AnswerGroup group in _mgData.Questions[_currentStage].AnswerGroups)
                {
                    AnswerGroupHolder holder = Instantiate(_answerGroupPrefab, _answerGroupContainer);
                    _groupHolders.Add(holder);
                    holder.Initialize(group);
                    holder.OnAnswerButtonSelectedInGroup += OnAnswerSelected;
                }
            }
        }

        private void OnAnswerSelected(AnswerButton btn, AnswerGroupHolder group)
        {
            // After enough attempts the selected button takes its correspondence's colour as a
            // hint; a null button skips the hint and only redraws.
            if(btn != null && _currentAttempt >= _data.AttemptsToShowHints)
            {
                Color col = _currentQuestion.Corespondences.Find(x => x.CorrespondenceAnswers.Contains(btn.AnswerText)).CorrespondenceColor;
                btn.Select(col);
            }

            // Redrawing on every selection change keeps the pending chain in line with the current
            // selections.
            DrawChains();
        }

        /// <summary>
        /// For each remaining stage, every correspondence in turn is force-selected in all groups,
        /// coloured, drawn without create buttons and accepted. IncreaseStage then advances the
        /// stage, until NextRoundPresence is false and the base replay runs.
        /// </summary>
        protected override IEnumerator ShowRightAnswers()
        {
            TurnOnClickBlocker();
            yield return new WaitForSeconds(1);

            while (NextRoundPresence())
            {
                _currentQuestion = _mgData.Questions[_currentStage];
                foreach (StringCorrespondence corespondence in _currentQuestion.Corespondences)
                {
                    foreach (AnswerGroupHolder groupHolder in _groupHolders)
                    {
                        groupHolder.ForceSelectRightButton(corespondence.CorrespondenceAnswers);
                        groupHolder.SelectedAnswerButton.Select(corespondence.CorrespondenceColor);
                    }

                    yield return new WaitForSeconds(1);
                    DrawChains(false);
                    yield return new WaitForSeconds(1);
                    // With no current control, AcceptChain shows no create or delete button for
                    // these automatic chains.
                    _currentChainControl = null;
                    AcceptChain();
                }

                yield return new WaitForSeconds(1);

                IncreaseStage();
            }

            TurnOffClickBlocker();
            yield return base.ShowRightAnswers();
        }

        /// <summary>
        /// Collects each group's selected button in group order. If any group has no selection, the
        /// pending chain's lines are destroyed, the create button is hidden and nothing is drawn.
        /// Otherwise the chain is drawn, and, unless disabled, the create button moves to the
        /// control of the last selected button.
        /// </summary>
        private void DrawChains(bool showChainButtons = true)
        {
            List<AnswerButton> selectedButtons = new List<AnswerButton>();
            foreach (AnswerGroupHolder groupHolder in _groupHolders)
            {
                if (groupHolder.SelectedAnswerButton != null)
                {
                    selectedButtons.Add(groupHolder.SelectedAnswerButton);
                }
                else
                {
                    DeleteChains(_currentCreatedChain);
                    _currentChainControl?.HideCreateButton();
                    _currentChainControl = null;
                    return;
                }
            }
            
            if (showChainButtons)
            {
                // The previous control's create button is hidden first, so only one create button
                // is visible at a time.
                _currentChainControl?.HideCreateButton();
                _currentChainControl = _chainControls.Find(x => x.AnswerButton.Equals(selectedButtons.Last()));
                _currentChainControl.ShowCreateButton(AcceptChain);
            }

            DrawSegmentChain(selectedButtons);
        }

        /// <summary>
        /// Only destroys the line objects and empties the node list; button states and _chains
        /// membership are left untouched, unlike DeleteChain.
        /// </summary>
        private void DeleteChains(LongChainData longChainData)
        {
            foreach (ChainNodeData chainNode in longChainData.Chains)
            {
                Destroy(chainNode.ChainDrawer.gameObject);
            }
            longChainData.Chains.Clear();
        }

        /// <summary>
        /// Stores the pending chain, deactivates its buttons and clears every group's selection. It
        /// swaps the create button for a delete button on the current control and starts a new
        /// pending chain. With 4 buttons per group, the check button turns on only after the fourth
        /// accepted chain.
        /// </summary>
        private void AcceptChain()
        {
            _chains.Add(_currentCreatedChain);
            foreach (ChainNodeData chainData in _currentCreatedChain.Chains)
            {
                chainData.FirstPoint.SetActiveState(false);
                chainData.SecondPoint.SetActiveState(false);
            }

            foreach (AnswerGroupHolder groupHolder in _groupHolders)
            {
                groupHolder.Refresh();
            }
            
            _currentChainControl?.HideCreateButton();
            // A local copy makes the delete handler remove this chain, not whatever
            // _currentCreatedChain holds later.
            LongChainData createdChain = _currentCreatedChain;
            _currentChainControl?.ShowDeleteButton(() => DeleteChain(createdChain));
            
            _currentCreatedChain = new LongChainData();
            _checkAnswerButton.interactable = _chains.Count == _groupHolders[0].ButtonsCount;
        }

        /// <summary>
        /// Rebuilds the pending chain from scratch. Each pair of consecutive points is ordered by
        /// x, so a segment runs from the left button's RightNode to the right button's LeftNode.
        /// With points at x = 100 and x = -50, the x = -50 button becomes point1.
        /// </summary>
        private void DrawSegmentChain(List<AnswerButton> chainPoints)
        {
            if (chainPoints.Count <= 1)
            {
                Debug.LogWarning("Try to draw line between less than 2 points. Return");
                return;
            }
            
            DeleteChains(_currentCreatedChain);

            for (int i = 0; i < chainPoints.Count - 1; i++)
            {
                AnswerButton firstPoint = chainPoints[i];
                AnswerButton secondPoint = chainPoints[i + 1];

                AnswerButton point1 = firstPoint.transform.position.x < secondPoint.transform.position.x
                    ? firstPoint
                    : secondPoint;
                
                AnswerButton point2 = firstPoint.transform.position.x < secondPoint.transform.position.x
                    ? secondPoint
                    : firstPoint;

                // The same ordered pair is drawn only once.
                if(_currentCreatedChain.HasChainBetween(point1, point2)) continue;
                
                LineChainDrawer drawer = Instantiate(_chainDrawerPrefab, _chainsContainer);
                ChainNodeData node = new ChainNodeData(drawer, point1, point2);
                drawer.DrawLine(point1.RightNode.position, point2.LeftNode.position);

                _currentCreatedChain.AddChainElement(node);
            }

            // In hint mode the pending chain is coloured right or wrong as it is drawn.
            if (_currentAttempt >= _mgData.AttemptsToShowHints)
            {
                LongChainIsCorrect(_currentCreatedChain);
            }
        }

        /// <summary>
        /// Unselects and reactivates both ends of every node and destroys its line. It then removes
        /// the chain from _chains and recomputes whether the check button is enabled.
        /// </summary>
        private void DeleteChain(LongChainData deletedChain)
        {
            foreach (ChainNodeData chainNode in deletedChain.Chains)
            {
                chainNode.FirstPoint.UnSelect(false);
                chainNode.FirstPoint.SetActiveState(true);
                chainNode.SecondPoint.UnSelect(false);
                chainNode.SecondPoint.SetActiveState(true);
                Destroy(chainNode.ChainDrawer.gameObject);
            }
            
            deletedChain.Chains.Clear();
            _chains.Remove(deletedChain);
            _checkAnswerButton.interactable = _chains.Count == _groupHolders[0].ButtonsCount;
        }


        /// <summary>
        /// True while the stage index is still inside the question list; with 3 questions, stages 0
        /// to 2 qualify.
        /// </summary>
        protected override bool NextRoundPresence()
        {
            return _currentStage < _mgData.Questions.Count;
        }
    }
}
