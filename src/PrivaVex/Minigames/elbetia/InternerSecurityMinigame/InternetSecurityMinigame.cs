/*
 * Runs a selection quiz. Each round shows a popup, then spawns buttons for the question's correct
 * answers and wrong variants. The player toggles selections, and the check button turns on once at
 * least as many buttons are selected as there are correct answers. Checking marks the buttons,
 * waits, clears them and shows an optional multi-page comment before the next round.
 * _createdButtons is rebuilt at each step, and each button's OnClick subscription is removed
 * before the button is destroyed. Showing right answers replays every remaining round with the
 * correct buttons highlighted.
 */
using System;
using Assets.FroggyHop.Scripts.Minigames;
using System.Collections;
using System.Collections.Generic;
using PrivaVex.Data;
using PrivaVex.Minigames.QuizBase;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaVex.Minigames.elbetia.InternerSecurityMinigame
{
    public class InternetSecurityMinigame : QuizMinigame
    {
        /// <summary>
        /// Shows the round title; _textPopupWindow shows the comment pages.
        /// </summary>
        [SerializeField] private PopupTaskWindow _popupTaskWindow;
        [SerializeField] private PopupTaskWindow _textPopupWindow;

        [SerializeField] private Color _roundTextColor;
        [SerializeField] private Transform _answersHolder;
        [SerializeField] private AnswerButton _answerButtonPrefab;
        [SerializeField] private TMP_Text _questionTextHolder;

        private InternetSecurityData _mgData;
        private MultyAnswerQuestionWithWrong _currentQuestion;
        /// <summary>
        /// Used only when a question has one correct answer, so the buttons act like a single
        /// choice.
        /// </summary>
        private AnswerButton _currentSelectedButton;

        private List<AnswerButton> _createdButtons = new List<AnswerButton>();

        internal override void Init(MinigameData md)
        {
            base.Init(md);
            _mgData = (InternetSecurityData)md;
            _questionTextHolder.text = string.Empty;

            // The check button stays disabled until OnAnswerSelected counts enough selections.
            _checkAnswerButton.onClick.AddListener(() => StartCoroutine(CheckAnswers()));
            _checkAnswerButton.interactable = false;
        }

        public override void StartMinigame()
        {
            var firstStart = !gameStarted;
            base.StartMinigame();
            // StartRound runs here only if gameStarted was false before the base call.
            if (firstStart) StartRound();
        }

        protected override bool NextRoundPresence()
        {
            return _currentStage < _mgData.Questions.Count;
        }

        private void OnDestroy()
        {
            foreach (AnswerButton btn in _createdButtons)
            {
                btn.OnClick -= OnAnswerSelected;
            }
            _createdButtons.Clear();
        }

        protected override bool StartRound()
        {
            if (base.StartRound() == false) return false;
            // Reset so a single-answer round does not try to unselect a button from the previous
            // round.
            _currentSelectedButton = null;
            _currentQuestion = _mgData.Questions[_currentStage];

            // CreateAnswers is passed as the popup callback, so the buttons appear only after the
            // round popup hides.
            ShowQuestion(_currentQuestion.QuestionText, CreateAnswers);

            return true;
        }

        protected override IEnumerator ShowRightAnswers()
        {
            TurnOnClickBlocker();
            IncreaseAttempt();
            // For each remaining stage, the round is shown, buttons are created, correct ones are
            // marked, then the board is cleared and the stage advances.
            while (NextRoundPresence())
            {
                RefreshAnswers();
                _currentQuestion = _mgData.Questions[_currentStage];
                ShowQuestion(_currentQuestion.QuestionText);
                yield return new WaitForSeconds(2);
                CreateAnswers();
                yield return new WaitForSeconds(1f);
                foreach (AnswerButton button in _createdButtons)
                {
                    if (_currentQuestion.Answers.Contains(button.AnswerText))
                    {
                        button.ShowButtonIsRight();
                    }
                }

                yield return new WaitForSeconds(2);
                RefreshAnswers();
                _questionTextHolder.text = string.Empty;
                yield return new WaitForSeconds(1f);

                IncreaseStage();
            }

            TurnOffClickBlocker();
            yield return base.ShowRightAnswers();
        }

        /// <summary>
        /// Clears the old buttons, joins correct answers and wrong variants into one list and
        /// passes it to Randomize. One button is then created per entry and subscribed to
        /// OnAnswerSelected.
        /// </summary>
        private void CreateAnswers()
        {
            RefreshAnswers();
            List<string> answers = new List<string>();
            answers.AddRange(_currentQuestion.Answers);
            answers.AddRange(_currentQuestion.WrongVariants);
            Randomize(answers);

            foreach (string word in answers)
            {
                AnswerButton btn = Instantiate(_answerButtonPrefab, _answersHolder);
                btn.Init(word);
                btn.OnClick += OnAnswerSelected;
                
                _createdButtons.Add(btn);

            }
        }

        private void RefreshAnswers()
        {
            foreach (AnswerButton createdButton in _createdButtons)
            {
                createdButton.OnClick -= OnAnswerSelected;
                Destroy(createdButton.gameObject);
            }

            _createdButtons.Clear();
        }

        private IEnumerator CheckAnswers()
        {
            TurnOnClickBlocker();
            _checkAnswerButton.interactable = false;
            bool isCorrect = true;
            foreach (AnswerButton btn in _createdButtons)
            {
                // Every button is checked without stopping early, so each one gets its mark.
                if (CheckButtonIsWrong(btn))
                {
                    ThereIsWrongAnswers = true;
                    isCorrect = false;
                }
            }
            // The three-second pause keeps the marks visible before selections are cleared.
            yield return new WaitForSeconds(3);
            foreach (AnswerButton btn in _createdButtons)
            {
                btn.UnSelect(false);
            }
            
            TurnOffClickBlocker();
            _questionTextHolder.text = string.Empty;
            RefreshAnswers();
            ShowComment(isCorrect, StartNextRound);
        }

        /// <summary>
        /// Picks the right or wrong comment of the current stage and splits it on '&amp;' into
        /// pages. Each page waits for the window before the next one appears, and the callback runs
        /// after the last page. "A&amp;B" gives two pages; an empty comment runs the callback at
        /// once.
        /// </summary>
        private void ShowComment(bool correct, Action callback = null)
        {
            string comment = correct ? _mgData.Questions[_currentStage].WhenRightComment : _mgData.Questions[_currentStage].WhenWrongComment;
            if (comment != string.Empty)
            {
                string[] commentSubstrings = comment.Split('&');
                void ShowCommentPage(int index = 0)
                {
                    _textPopupWindow.SetContent(string.Empty, commentSubstrings[index]);
                    if (index == commentSubstrings.Length - 1)
                    {
                        _textPopupWindow.ShowAndWait(callback);
                    }
                    else
                    {
                        _textPopupWindow.ShowAndWait(() => ShowCommentPage(index + 1));
                    }
                }
                ShowCommentPage();
            }
            else
            {
                callback?.Invoke();
            }
        }

        /// <summary>
        /// A correct answer that is selected gets a right mark and counts as fine. A correct answer
        /// that is not selected counts as wrong with no mark. A wrong variant that is selected gets
        /// a wrong mark and counts as wrong. A wrong variant that is not selected is fine.
        /// </summary>
        private bool CheckButtonIsWrong(AnswerButton btn)
        {
            if (_currentQuestion.Answers.Contains(btn.AnswerText) && btn.IsSelected)
            {
                btn.ShowButtonIsRight(false);
                return false;
            }
            else if (_currentQuestion.Answers.Contains(btn.AnswerText) && btn.IsSelected == false)
            {
                return true;
            }
            else if (btn.IsSelected)
            {
                btn.ShowButtonIsWrong(false);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Toggles the clicked button. With exactly one correct answer, selecting a new button
        /// first unselects the previous one.
        /// </summary>
        private void OnAnswerSelected(AnswerButton btn)
        {
            if(btn.IsSelected == true)
            {
                btn.UnSelect(false);
            }
            else
            {
                if (_currentQuestion.Answers.Count == 1)
                {
                    _currentSelectedButton?.UnSelect(false);
                    _currentSelectedButton = btn;
                }
                btn.Select(_mgData.SelectedButtonColor);
            }

            // In hint mode each click is marked right or wrong at once.
            if(btn != null && _currentAttempt >= _mgData.AttemptsToShowHints)
            {
                CheckButtonIsWrong(btn);

            }

            int activeButtonsCount = 0;
            foreach (AnswerButton button in _createdButtons)
            {
                if (button.IsSelected)
                {
                    _checkAnswerButton.interactable = true;
                    activeButtonsCount++;
                } 
            }

            // This final assignment decides the button state; with 2 correct answers, at least 2
            // selected buttons are needed.
            _checkAnswerButton.interactable = activeButtonsCount >= _currentQuestion.Answers.Count;
        }

        /// <summary>
        /// The popup title uses the first rule title of the current stage, so MinigameRules needs
        /// an entry for each stage. After the one-second popup the action runs. The question area
        /// then shows the round header in _roundTextColor as hex, followed by the question, so
        /// stage 0 of 5 reads as round 1/5.
        /// </summary>
        private void ShowQuestion(string questionText, Action action = null)
        {
            _popupTaskWindow.SetContent($"Раунд {_currentStage + 1}/{_mgData.Questions.Count}", _mgData.MinigameRules[_currentStage].stageRules[0].title);
            _popupTaskWindow.ShowAndHide(1f, () =>
            {
                action?.Invoke();
                _questionTextHolder.text = $"<color=#{ColorUtility.ToHtmlStringRGBA(_roundTextColor)}>Раунд {_currentStage + 1}/{_mgData.Questions.Count}</color>\n\n{questionText}";
            });
        }

        protected override void ShowErrorDialog(Action callback = null)
        {
            // The passed callback is ignored; after the error dialog the current round always
            // restarts.
            base.ShowErrorDialog(() =>
            {
                StartRound();
            });
        }

        /// <summary>
        /// Any wrong answer counts an attempt, reports the error and resets the flag. Otherwise the
        /// flowchart block "CompleteMgBlock" runs with CompleteMinigame as its callback.
        /// </summary>
        protected override void EndMinigame()
        {
            if (ThereIsWrongAnswers)
            {
                IncreaseAttempt();
                InformError();
                ThereIsWrongAnswers = false;
            }
            else
            {
                gameStarted = false; 

                _flowChart.ExecuteBlock(_flowChart.FindBlock("CompleteMgBlock"), 0, CompleteMinigame);
            }
        }
    }
}
