/*
 * Runs a matching quiz: in each group the player picks one answer button, and the picks are joined
 * into line segments that are stored as ChainNodeData. Each round builds the groups from the
 * current question. After that, every selection event runs UnselectExtraButtons,
 * RefreshOtherChains and DrawChain in that order, which keeps _chains in step with what is
 * selected. The check button turns on only when the chain count equals the first group's button
 * count. Checking colours each chain against the question's correspondences, waits, clears the
 * board and moves on. ShowRightAnswers replays the remaining questions by force-selecting each
 * correspondence and drawing its chain.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using PrivaVex.Minigames.QuizBase;
using PrivaVex.Minigames.elbetia.ProcessesProperties;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using PrivaVex.Data;
using Sequence = DG.Tweening.Sequence;

namespace PrivaVex.Minigames.elbetia.ProcessesMinigame
{
    public class ProcessesMinigame : QuizMinigame
    {
        [Header("Need to feel if AnswerGroups is on scene already")]
        [SerializeField] private List<AnswerGroupHolder> _onSceneAnswerGroups = new List<AnswerGroupHolder>();
        [SerializeField] private Transform _chainsContainer;
        [SerializeField] private Transform _answerGroupContainer;
        [Header("Prefabs")]
        [SerializeField] private AnswerGroupHolder _answerGroupPrefab;
        [SerializeField] private LineChainDrawer _chainDrawerPrefab;

        private ProcessesData _mgData;
        private QuestionWithCorrespondence _currentQuestion;
        
        /// <summary>
        /// Scene groups stay in this list for the whole game, while instantiated groups are
        /// destroyed and rebuilt by CreateAnswerGroups for each question.
        /// </summary>
        private List<AnswerGroupHolder> _groupHolders = new List<AnswerGroupHolder>();
        /// <summary>
        /// Holds every chain that is currently drawn; RefreshChain removes a chain as soon as
        /// either of its ends is no longer selected.
        /// </summary>
        private List<ChainNodeData> _chains = new List<ChainNodeData>();

        internal override void Init(MinigameData md)
        {
            base.Init(md);
            _mgData = (ProcessesData)md;

            // The listener is added once here, so each click starts one CheckAnswers run.
            _checkAnswerButton.onClick.AddListener(() => StartCoroutine(CheckAnswers()));
            // Starts disabled; DrawSegmentChain enables it once enough chains exist.
            _checkAnswerButton.interactable = false;
            StartRound();
        }

        /// <summary>
        /// With 3 questions, stages 0, 1 and 2 are played, and stage 3 reports no next round.
        /// </summary>
        protected override bool NextRoundPresence() => _currentStage < _mgData.Questions.Count;

        protected override bool StartRound()
        {
            if (!base.StartRound())
                return false;
            
            // _currentQuestion must be set before CreateAnswerGroups, because that method reads
            // its AnswerGroups.
            _currentQuestion = _mgData.Questions[_currentStage];
            CreateAnswerGroups();

            return true;
        }

        private IEnumerator CheckAnswers()
        { 
            TurnOnClickBlocker();

            _checkAnswerButton.interactable = false; 
            
            // Checks every chain without stopping at the first wrong one, so each chain gets its
            // own colour; a single wrong chain sets ThereIsWrongAnswers.
            foreach (var chainNodeData in _chains)
            {
                if(!CheckChainIsCorrect(chainNodeData))
                    ThereIsWrongAnswers = true;
            }
            
            // The 3 s pause keeps the marks visible before RefreshGroups refreshes the groups and
            // drops every chain that has an unselected end.
            yield return new WaitForSeconds(3f);
            
            RefreshGroups();
            TurnOffClickBlocker();

            StartNextRound();
            
            yield return null;
        }

        private bool CheckChainIsCorrect(ChainNodeData chainNodeData)
        {
            bool correctAnswers = true;
            // Finds the correspondence whose list holds the first end's text; the chain is right
            // when the second end's text is in that same list. For example, with lists {A,B} and
            // {C,D}, A–B passes and A–D fails.
            var chainCorespondence = _currentQuestion.Corespondences
                .Find(x => x.CorrespondenceAnswers.Contains(chainNodeData.FirstPoint.AnswerText)).CorrespondenceAnswers;
            if(!chainCorespondence.Contains(chainNodeData.FirstPoint.AnswerText))
                correctAnswers = false;

            if (!chainCorespondence.Contains(chainNodeData.SecondPoint.AnswerText))
                correctAnswers = false;
            
            if (correctAnswers)
            {
                chainNodeData.FirstPoint.ShowButtonIsRight(true);
                chainNodeData.SecondPoint.ShowButtonIsRight(true);
            }
            else
            {
                chainNodeData.FirstPoint.ShowButtonIsWrong(true);
                chainNodeData.SecondPoint.ShowButtonIsWrong(true);
            }

            // The drawer fades to this colour over 0.5 s, and only the first end shows the
            // correction symbol.
            var outlineColor = correctAnswers ? _mgData.RightOutlineColor : _mgData.WrongOutlineColor;
            chainNodeData.ChainDrawer.SetColor(outlineColor);
            chainNodeData.FirstPoint.ShowCorrectionSymbol(correctAnswers);

            return correctAnswers;
        }

        protected override IEnumerator ShowRightAnswers()
        {
            TurnOnClickBlocker();
            
            RefreshGroups();
            
            yield return new WaitForSeconds(1f);

            // Runs from the current _currentStage through the last question, reusing the groups
            // already in _groupHolders.
            while (NextRoundPresence())
            {
                _currentQuestion = _mgData.Questions[_currentStage];
                
                foreach (var corespondence in _currentQuestion.Corespondences)
                {
                    foreach (var group in _groupHolders)
                    {
                        // For each correspondence, every group force-selects its matching button
                        // and tints it with that correspondence's colour. DrawChain then links the
                        // selections that are not yet in a chain, so each correspondence gets its
                        // own segments.
                        group.ForceSelectRightButton(corespondence.CorrespondenceAnswers);
                        group.SelectedAnswerButton.Select(corespondence.CorrespondenceColor);
                    }
                    
                    yield return new WaitForSeconds(1f);
                    DrawChain();
                    yield return new WaitForSeconds(1f);
                }
                
                yield return new WaitForSeconds(1f);
                IncreaseStage();
            }
            
            TurnOffClickBlocker();
            // The base routine runs only after every remaining question has been replayed.
            yield return base.ShowRightAnswers();
        }

        private void OnDestroy()
        {
            foreach (var groupHolder in _groupHolders)
            {
                // Unsubscribes so that destroyed groups no longer call into this minigame.
                groupHolder.OnAnswerButtonSelected -= OnAnswerSelected;
            }
            _groupHolders.Clear();
            _checkAnswerButton.onClick.RemoveAllListeners();
        }

        private void CreateAnswerGroups()
        {
            // Scene groups are used only on the first build; after that the else branch builds the
            // groups of each question in place of the previous question's.
            if (_onSceneAnswerGroups.Count != 0 && _groupHolders.Count == 0)
            {
                _groupHolders.AddRange(_onSceneAnswerGroups);
                foreach (var buttonGroup in _groupHolders)
                {
                    buttonGroup.Initialize();
                    buttonGroup.OnAnswerButtonSelected += OnAnswerSelected;
                }
            }
            else
            {
                // ToList copies the filtered groups first, because removing from _groupHolders
                // while walking its Where view would break the enumeration. Scene groups are never
                // destroyed here.
                foreach (var oldGroup in _groupHolders.Where(g => !_onSceneAnswerGroups.Contains(g)).ToList())
                {
                    _groupHolders.Remove(oldGroup);
                    Destroy(oldGroup.gameObject);
                }

                foreach (var answerGroup in _currentQuestion.AnswerGroups)
                {
                    // Creates one prefab instance per answer group of the current question.
                    var group = Instantiate(_answerGroupPrefab, _answerGroupContainer);
                    
                    _groupHolders.Add(group);
                    group.Initialize(answerGroup);
                    group.OnAnswerButtonSelected += OnAnswerSelected;
                }
            }

            RefreshGroups();
        }

        private void RefreshGroups()
        {
            foreach (var groupHolder in _groupHolders)
            {
                groupHolder.Refresh();
            }

            RefreshOtherChains();
        }

        /// <summary>
        /// Collects, in group order, each group's selected button that is not already the end of a
        /// chain, then links them in sequence. If fewer than two such buttons remain,
        /// DrawSegmentChain draws nothing.
        /// </summary>
        private void DrawChain()
        {
            var chainPoints = new List<AnswerButton>();
            foreach (var group in _groupHolders)
            {
                if(group.SelectedAnswerButton == null)
                    continue;

                if (_chains.Any(x =>
                        x.FirstPoint.Equals(group.SelectedAnswerButton) ||
                        x.SecondPoint.Equals(group.SelectedAnswerButton)))
                    continue;
                
                chainPoints.Add(group.SelectedAnswerButton);
            }

            DrawSegmentChain(chainPoints);
        }
        
        /// <summary>
        /// Chains are gathered first and removed afterwards, because RefreshChain removes from
        /// _chains and doing it inside this foreach would break the enumeration.
        /// </summary>
        private void RefreshOtherChains()
        {
            var chainsToRemove = new List<ChainNodeData>();
            foreach (var chain in _chains)
            {
                if(!chain.FirstPoint.IsSelected || !chain.SecondPoint.IsSelected)
                    chainsToRemove.Add(chain);
            }

            foreach (var chain in chainsToRemove)
            {
                RefreshChain(chain);
            }
            chainsToRemove.Clear();
        }

        /// <summary>
        /// Unselects both ends on the buttons and in every group, destroys the line object and
        /// drops the chain from the list.
        /// </summary>
        private void RefreshChain(ChainNodeData chain)
        {
            chain.FirstPoint.UnSelect(false);
            chain.SecondPoint.UnSelect(false);
            foreach (var group in _groupHolders)
            {
                group.Unselect(chain.FirstPoint, false);
                group.Unselect(chain.SecondPoint, false);
            }
            Destroy(chain.ChainDrawer.gameObject);
            _chains.Remove(chain);
        }

        /// <summary>
        /// N points give N−1 segments; for example, P0, P1 and P2 become P0–P1 and P1–P2.
        /// </summary>
        private void DrawSegmentChain(List<AnswerButton> chainPoints)
        {
            if (chainPoints.Count <= 1)
            {
                Debug.LogWarning("Try to draw line between less than 2 points. Return");
                return;
            }

            for (int i = 0; i < chainPoints.Count - 1; i++)
            {
                var button1 = chainPoints[i];
                var button2 = chainPoints[i + 1];
                // The button further left in world x becomes FirstPoint, and its segment runs from
                // that button's RightNode to the other button's LeftNode.
                var fromButton  = button1.transform.position.x < button2.transform.position.x ? button1 : button2;
                var toButton  = button1.transform.position.x < button2.transform.position.x ? button2 : button1;
                var chainDrawer = Instantiate(_chainDrawerPrefab, _chainsContainer);
                _chains.Add(new ChainNodeData(chainDrawer, fromButton, toButton));
                // For example, with 4 buttons in the first group, checking turns on only at the
                // fourth chain.
                _checkAnswerButton.interactable = _chains.Count == _groupHolders[0].ButtonsCount;
                chainDrawer.DrawLine(fromButton.RightNode.position, toButton.LeftNode.position, true, 0.4f);
            }
        }

        private void OnAnswerSelected(AnswerButton answer)
        {
            // Order matters: stray selections are cleared first, then chains that lost an end are
            // removed, which frees their buttons, and only then are new chains drawn from what
            // remains. A null answer still goes through all three steps.
            UnselectExtraButtons();
            RefreshOtherChains();
            DrawChain();
            
            if (answer == null)
                return;

            // Once the attempt count reaches the hint threshold, the answer is tinted with its
            // correspondence colour. If the newest chain includes this answer, that chain is
            // checked at once.
            if (_currentAttempt >= _mgData.AttemptsToShowHints)
            {
                var buttonColor = _currentQuestion.Corespondences.Find(x => x.CorrespondenceAnswers.Contains(answer.AnswerText)).CorrespondenceColor;
                answer.Select(buttonColor);
                
                if (_chains.Count != 0 && (_chains.Last().FirstPoint.Equals(answer) ||
                                           _chains.Last().SecondPoint.Equals(answer)))
                    CheckChainIsCorrect(_chains.Last());
            }
        }

        /// <summary>
        /// A button stays selected only if it is its group's SelectedAnswerButton or the end of a
        /// chain; every other selected button is unselected.
        /// </summary>
        private void UnselectExtraButtons()
        {
            var selectedButtons = new List<AnswerButton>();
            
            foreach (var group in _groupHolders)
            {
                selectedButtons.AddRange(group.GetSelectedButtons()); 
                if(group.SelectedAnswerButton != null)
                    selectedButtons.Remove(group.SelectedAnswerButton);
            }
            
            foreach (var chain in _chains)
            {
                selectedButtons.Remove(chain.FirstPoint);
                selectedButtons.Remove(chain.SecondPoint);
            }
            
            foreach (var button in selectedButtons)
            {
                button.UnSelect();
            }
        }
    }
}
