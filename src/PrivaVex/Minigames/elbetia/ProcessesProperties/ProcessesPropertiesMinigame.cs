/*
 * Runs a quiz in which the player picks one answer per group and a single line joins the picks; a
 * round is right only if every pick is among the question's answers. The groups are built once in
 * Init and reused for all questions, and one LineChainDrawer is redrawn or hidden whenever a
 * selection changes. DrawChain keeps the check button enabled only while every group has a
 * selection. CheckAnswers marks the buttons, colours the line, clears the board and starts the
 * next round. EndMinigame raises the attempt count and reports the error if any answer was wrong;
 * otherwise it runs the completion block.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using PrivaVex.Minigames.QuizBase;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using PrivaVex.Data;
using Sequence = DG.Tweening.Sequence;

namespace PrivaVex.Minigames.elbetia.ProcessesProperties
{
    public class ProcessesPropertiesMinigame : QuizMinigame
    {
        [Header("Need to feel if AnswerGroups is on scene already")]
        [SerializeField] private List<AnswerGroupHolder> _onSceneAnswerGroups = new List<AnswerGroupHolder>();
        [SerializeField] private PopupTaskWindow _popupWindow;
        [SerializeField] private Color _roundTextColor;
        [SerializeField] private Transform _chainsContainer;
        [SerializeField] private Transform _answerGroupContainer;
        [Header("Question")]
        [SerializeField] TMP_Text _roundText;
        [SerializeField] TMP_Text _boldQuestionText;
        [SerializeField] TMP_Text _questionText;
        [Header("Prefabs")]
        [SerializeField] private AnswerGroupHolder _answerGroupPrefab;
        [SerializeField] private LineChainDrawer _chainDrawerPrefab;

        private ProcessesPropertiesData _mgData;
        private MultyAnswerQuestion _currentQuestion;
        
        private List<AnswerGroupHolder> _groupHolders = new List<AnswerGroupHolder>();
        /// <summary>
        /// One drawer is shared by every round and is only redrawn or hidden, never destroyed.
        /// </summary>
        private LineChainDrawer _chainDrawer;

        internal override void Init(MinigameData md)
        {
            base.Init(md);
            _mgData = (ProcessesPropertiesData)md;
            
            // Created before CreateAnswerGroups, because that method's RefreshGroups call reaches
            // DrawChain, which uses this drawer.
            _chainDrawer = Instantiate(_chainDrawerPrefab, _chainsContainer);
            
            CreateAnswerGroups();

            _checkAnswerButton.onClick.AddListener(() => StartCoroutine(CheckAnswers()));
        }
        
        public override void StartMinigame()
        {
            // gameStarted is read before the base call, so StartRound runs only on the first
            // start.
            var firstStart = !gameStarted;
            base.StartMinigame();
            if (firstStart) StartRound();
        }
        
        protected override bool NextRoundPresence() => _currentStage < _mgData.Questions.Count;

        protected override bool StartRound()
        {
            if (!base.StartRound())
                return false;
            
            // The same groups stay in place, and only the question data changes per round.
            _currentQuestion = _mgData.Questions[_currentStage];
            ShowQuestion();

            return true;
        }

        private void ShowQuestion()
        {
            // The question fades out while the popup shows for 2 s; the popup's callback then
            // fills in the new texts and fades them back in.
            _questionText.DOFade(0f, 0.5f);
            // The round label is 1-based, so stage 0 of 3 shows "1/3". MinigameRules needs an
            // entry with at least one stageRules item for every stage.
            _popupWindow.SetContent($"Раунд {_currentStage + 1}/{_mgData.Questions.Count}", 
                _mgData.MinigameRules[_currentStage].stageRules[0].title);
            _popupWindow.ShowAndHide(2f, () =>
            {
                _roundText.text = $"Раунд {_currentStage + 1}/{_mgData.Questions.Count}";
                _boldQuestionText.text = _currentQuestion.QuestionText;
                _questionText.text = _currentQuestion.ExtraQuestion;
                _questionText.DOFade(1f, 0.3f);
            });
            
        }

        private void RefreshQuestion()
        {
            _roundText.text = string.Empty;
            _boldQuestionText.text = string.Empty;
            _questionText.DOFade(0f, 0.5f);
        }
        private IEnumerator CheckAnswers()
        { 
            TurnOnClickBlocker();

            _checkAnswerButton.interactable = false; 
            
            bool correctAnswers = true;
            // The button is enabled only when every group has a selection, so each
            // SelectedAnswerButton is set here. A single miss marks both the round and the whole
            // game as wrong.
            foreach (var buttonHolder in _groupHolders)
            {
                if (_currentQuestion.Answers.Contains(buttonHolder.SelectedAnswerButton.AnswerText))
                    buttonHolder.SelectedAnswerButton.ShowButtonIsRight(true);
                else
                {
                    buttonHolder.SelectedAnswerButton.ShowButtonIsWrong(true);
                    ThereIsWrongAnswers = true;
                    correctAnswers = false;
                }
            }

            // The shared line gets one colour and one symbol for the whole round.
            var outlineColor = correctAnswers ? _mgData.RightOutlineColor : _mgData.WrongOutlineColor;
            _chainDrawer.SetColor(outlineColor);
            _chainDrawer.ShowSymbol(correctAnswers);
            
            yield return new WaitForSeconds(2f);
            
            RefreshGroups();
            RefreshQuestion();

            yield return new WaitForSeconds(1f);

            StartNextRound();

            TurnOffClickBlocker();
        }

        protected override void ShowErrorDialog(System.Action callback = null)
        {
            // Whatever callback is passed, the dialog is given one that restarts the current
            // round.
            base.ShowErrorDialog(() => { StartRound(); });
        }

        protected override void EndMinigame()
        {
            if (ThereIsWrongAnswers)
            {
                // The flag is reset so that the next pass starts clean, and the return skips
                // completion.
                IncreaseAttempt();
                InformError();
                ThereIsWrongAnswers = false;
                return;
            }

            gameStarted = false;
            // Runs the flowchart block "CompleteMgBlock" with CompleteMinigame as its completion
            // callback.
            _flowChart.ExecuteBlock(_flowChart.FindBlock("CompleteMgBlock"), 0, CompleteMinigame);
        }

        private IEnumerator HideCheckButton()
        {
            // Without a CanvasGroup nothing fades. Otherwise alpha drops by 5 per second, so a
            // full alpha of 1 reaches 0 in about 0.2 s.
            if (_checkAnswerButton.TryGetComponent<CanvasGroup>(out CanvasGroup canvasGroup))
            {
                while (canvasGroup.alpha > 0f)
                {
                    canvasGroup.alpha -= 5f * Time.deltaTime;
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        protected override IEnumerator ShowRightAnswers()
        {
            TurnOnClickBlocker();
            
            RefreshGroups();
            // Runs as a separate coroutine so that the fade does not delay the replay.
            StartCoroutine(HideCheckButton());

            while (NextRoundPresence())
            {
                _currentQuestion = _mgData.Questions[_currentStage];
                ShowQuestion();
                
                // The 3 s wait covers the 2 s popup and the text fade-in before the answers
                // appear.
                yield return new WaitForSeconds(3f);
                
                foreach (var buttonHolder in _groupHolders)
                    buttonHolder.ForceSelectRightButton(_currentQuestion.Answers);
                
                DrawChain();
                _chainDrawer.SetColor(_mgData.RightOutlineColor);
                
                yield return new WaitForSeconds(2f);
                
                RefreshGroups();
                RefreshQuestion();
                
                yield return new WaitForSeconds(1f);

                // The board is cleared before the stage advances, so the next question starts with
                // no picks.
                IncreaseStage();
            }
            
            TurnOffClickBlocker();
            yield return base.ShowRightAnswers();
        }

        private void OnDestroy()
        {
            foreach (var groupHolder in _groupHolders)
            {
                groupHolder.OnAnswerButtonSelected -= OnAnswerSelected;
            }
            _groupHolders.Clear();
            _checkAnswerButton.onClick.RemoveAllListeners();
        }

        private void CreateAnswerGroups()
        {
            // Scene groups are used if any are set; otherwise one prefab is made per entry of the
            // minigame's AnswerGroups, and this happens once for the whole game.
            if (_onSceneAnswerGroups.Count != 0)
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
                foreach (var answerGroup in _mgData.AnswerGroups)
                {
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

            // DrawChain also hides the line and disables checking when the refreshed groups have
            // no selections.
            DrawChain();
        }

        private void DrawChain()
        {
            var chainPoints = new List<AnswerButton>();
            
            foreach (var group in _groupHolders)
            {
                // Any group without a selection hides the line and disables checking, and the
                // early return leaves no line drawn.
                if (group.SelectedAnswerButton == null)
                {
                    _checkAnswerButton.interactable = false;
                    _chainDrawer.Hide();
                    return;
                }
                
                chainPoints.Add(group.SelectedAnswerButton);
            }
            
            DrawSegmentChain(chainPoints);
        }

        private void DrawSegmentChain(List<AnswerButton> chainPoints)
        {
            if (chainPoints.Count <= 1)
            {
                Debug.LogError("Try to draw line between less than 2 points");
                return;
            }
            
            _checkAnswerButton.interactable = true;

            // Each pass redraws the same single drawer, so the line shown after the loop is the
            // one between the last two points.
            for (int i = 0; i < chainPoints.Count - 1; i++) 
            {
                var button1 = chainPoints[i];
                var button2 = chainPoints[i + 1];
                var fromButton  = button1.transform.position.x < button2.transform.position.x ? button1 : button2;
                var toButton  = button1.transform.position.x < button2.transform.position.x ? button2 : button1;
                _chainDrawer.DrawLine(fromButton.RightNode.position, toButton.LeftNode.position, true, 0.5f);
            }
        }

        private void OnAnswerSelected(AnswerButton answer)
        {
            DrawChain();
            
            if (answer == null)
                return;

            // Once the attempt count reaches the hint threshold, each new pick is marked right or
            // wrong right away.
            if (_currentAttempt >= _mgData.AttemptsToShowHints)
            {
                if (_currentQuestion.Answers.Contains(answer.AnswerText))
                    answer.ShowButtonIsRight();
                else
                    answer.ShowButtonIsWrong();
            }
        }
    }
}
