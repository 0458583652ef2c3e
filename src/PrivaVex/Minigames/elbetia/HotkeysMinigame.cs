/*
 * Runs a quiz in which each round shows a command and then releases answer bubbles that escape
 * once they pass a top line, and the player must tap the bubbles carrying the correct answer. Init
 * loads and shuffles the questions. StartRound waits, shows the question through the popup and
 * spawns the bubbles. Update, CheckCorrect and CheckRoundIsEnded then score taps and escapes and
 * decide when the round ends. Wrong taps and escaped correct bubbles cost HP. At zero HP, or after
 * losing enough, EndMinigame runs a fail flowchart block and replays every correct answer.
 */
using DG.Tweening;
using PrivaVex.Data;
using PrivaVex.Minigames.elbetia.Hotkeys;
using PrivaVex.Minigames.elbetia.Labyrinth;
using PrivaVex.Minigames.QuizBase;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaVex.Minigames.elbetia
{
    public class HotkeysMinigame : QuizMinigame
    {
        /// <summary>
        /// Sets both how many copies of each answer are spawned per round and how many correct
        /// bubbles must be tapped or escape before the round ends.
        /// </summary>
        [SerializeField]
        private int _rightAnswersCount = 3;
        [SerializeField]
        private PopupTaskWindow _popupWindow;
        
        [Header("Lifes slider")]
        [SerializeField]
        private TMP_Text _hpText;
        [SerializeField]
        private Image _hpImage;
        
        [Space(10f)]
        [SerializeField]
        private Color _commandTextColor;
        [SerializeField]
        private TMP_Text _questionTextHolder;
        [SerializeField]
        private CanvasGroup _questionFrameImage;
        
        [Header("RightAnswerPanel")]
        [SerializeField]
        private Transform _rightAnswerHolder;
        [SerializeField]
        private TMP_Text _rightAnswerText;
        
        [SerializeField]
        private Transform _answersHolder;
        [SerializeField]
        private AnswerButton _answerButtonPrefab;
        [SerializeField]
        private Transform _leftBubbleBorder;
        [SerializeField]
        private Transform _rightBubbleBorder;
        [SerializeField]
        private Transform _topMaxPoint;

        /// <summary>
        /// Typed view of the asset passed to Init; every other method reads questions, HP and
        /// colors from it, so Init must run first.
        /// </summary>
        private HotkeysData _hotkeysData;
        
        /// <summary>
        /// Shuffled copy of the questions, indexed by _currentStage, so the round order is random
        /// rather than the asset's order.
        /// </summary>
        List<Question> _availableQuestions = new List<Question>();
        /// <summary>
        /// Bubbles of the current round; destroyed ones stay as Unity-null entries until
        /// ClearOtherButtons empties the list.
        /// </summary>
        List<AnswerButton> _spawnedButtons = new List<AnswerButton>();
        
        private int _currentHp;
        
        private Coroutine _sliderCoroutine;
        private Coroutine _spawnAnswersCoroutine;
        private Question _currentQuestion;
        
        /// <summary>
        /// HP loss at which the end counts as a failure; for example, StartHp 10 and current HP 4
        /// is a loss of 6 and triggers it.
        /// </summary>
        private int _deltaForExecuteFailMgBlock = 6;

        /// <summary>
        /// Counts correct bubbles tapped plus correct bubbles that escaped in this round.
        /// </summary>
        private int _correctCounter = 0;
        /// <summary>
        /// Gate for Update and ShowRules; it stays false while a round is being set up, so no
        /// bubbles are checked before they all exist.
        /// </summary>
        private bool _roundIsPlaying;

        /// <summary>
        /// Set when a correct bubble escapes, so the correct answer panel is shown before the next
        /// round.
        /// </summary>
        private bool _hasErrors = false;

        internal override void Init(MinigameData md)
        {
            base.Init(md);
            // The cast throws if the asset is not a HotkeysData.
            _hotkeysData = (HotkeysData)md;
            
            _currentHp = _hotkeysData.StartHp;
            // Hidden by scale so ShowRightAnswerPanel can grow it in later.
            _rightAnswerHolder.localScale = Vector3.zero;
            _hpText.text = $"{_currentHp}/{_hotkeysData.StartHp}";

            _availableQuestions.AddRange(_hotkeysData.Questions);
            this.Randomize(_availableQuestions);
            
            UpdateHpTextColor();
        }

        protected override bool NextRoundPresence()
        {
            return _currentStage < _hotkeysData.Questions.Count;
        }

        public override void StartMinigame()
        {
            // Read before the base call, so only a call made while gameStarted was false starts a
            // round.
            var firstStart = !gameStarted;
            base.StartMinigame();

            if (firstStart) StartRound();
        }

        protected override bool StartRound()
        {
            // The base decides whether another round may start; when it refuses, no bubbles are
            // created.
            if (!base.StartRound())
            {
                return false;
            }

            StartCoroutine(EnumerateStartRound());
            
            return true;
        }

        private IEnumerator EnumerateStartRound()
        {
            _hasErrors = false;
            _roundIsPlaying = false;
            
            // Removes the previous round's bubbles before the pause, so they animate out while the
            // next question appears.
            ClearOtherButtons();
            _correctCounter = 0;

            yield return new WaitForSeconds(1.5f);
            
            // _currentStage indexes the shuffled list, not the asset's order.
            _currentQuestion = _availableQuestions[_currentStage];

            SetQuestionText(
                $"Команда {_currentStage + 1}/{_hotkeysData.Questions.Count}",
                _currentQuestion.QuestionText ?? ""
            );
            
            // Gives the popup's 1.5 s display time to finish before any bubble appears.
            yield return new WaitForSeconds(2f);
            
            CreateAnswerBubbles();

            // Set last, so Update ignores the bubbles until all of them are created.
            _roundIsPlaying = true;
        }

        protected override void Update()
        {
            base.Update();
            
            if (!_roundIsPlaying) return;
            
            // Handles at most one bubble per frame: the first one at or above _topMaxPoint is
            // processed and the loop breaks.
            foreach (var bubble in _spawnedButtons)
            {
                if (bubble == null) continue;
                
                if (bubble.transform.position.y >= _topMaxPoint.position.y)
                {
                    // An active correct bubble that escapes counts as missed. It still advances
                    // _correctCounter so the round can finish, but it costs 1 HP and marks the
                    // round for the answer panel. Wrong bubbles escape with no penalty.
                    if (_currentQuestion.CorrectAnswer.Equals(bubble.AnswerText) && bubble.IsActive)
                    {
                        InformError();
                        _hasErrors = true;
                        _correctCounter++;
                        DecreaseHp(1);
                    }
                    
                    // Destruction and the end check both go through the coroutine, so the check
                    // runs one frame later.
                    StartCoroutine(DestroyButton(bubble, callback: CheckRoundIsEnded));
                    
                    break;
                }
            }
        }

        protected override void ShowRules()
        {
            // Rules can only open during a live round; opening them stops spawning and pauses
            // every bubble's movement.
            if (!_roundIsPlaying) return;
            
            base.ShowRules();
            
            if (_spawnAnswersCoroutine != null) StopCoroutine(_spawnAnswersCoroutine);

            foreach (var bubble in _spawnedButtons)
            {
                if (bubble == null) continue;
                bubble.GetComponent<BubbleMovement>().StopMove();
            }
        }

        protected override void HideRules()
        {
            base.HideRules();

            // Resumes spawning only if some bubbles are still hidden. Reading gameObject on a
            // destroyed bubble throws, so the catch treats such an entry as not waiting.
            if (_spawnedButtons.Any(x => {
                    try
                    {
                        return !x.gameObject.activeInHierarchy;
                    }
                    catch
                    {
                        return false;
                    }
                }))
            {
                // SpawnBubblesWithDelay skips bubbles that are already active, so only the
                // remaining ones appear.
                _spawnAnswersCoroutine = StartCoroutine(SpawnBubblesWithDelay());
            }

            foreach (var bubble in _spawnedButtons)
            {
                if (bubble == null) continue;
                bubble.GetComponent<BubbleMovement>()?.ResumeMove();
            }
        }

        private void CheckRoundIsEnded()
        {
            // Example with _rightAnswersCount 3: two taps and one escape reach 3 with _hasErrors
            // set, so the answer panel shows; three clean taps go straight to the next round.
            if (_correctCounter >= _rightAnswersCount)
            {
                if (_hasErrors)
                {
                    StartCoroutine(ShowRightAnswers());
                    return;
                }

                StartNextRound();
            }
            else if (_spawnedButtons.All(x => x == null))
            {
                // Every bubble is gone but too few correct ones were handled, so the answer is
                // shown before moving on.
                StartCoroutine(ShowRightAnswers());
            }
        }

        /// <summary>
        /// Clears the bubbles, then over about 3 s shows the correct answer in the panel, hides it
        /// again and starts the next round.
        /// </summary>
        protected override IEnumerator ShowRightAnswers()
        {
            ClearOtherButtons();
            
            yield return new WaitForSeconds(1f);
            
            ShowRightAnswerPanel("Правильный ответ: " +
                                 $"\n<b>{_currentQuestion.CorrectAnswer}</b>");
            
            yield return new WaitForSeconds(1.5f);
            
            HideRightAnswer();
            
            yield return new WaitForSeconds(0.5f);
            
            StartNextRound();
        }

        private void ShowRightAnswerPanel(string answerText)
        {
            _rightAnswerText.text = answerText;
            // SetLink ties the tween to the holder, so the tween is killed if the holder is
            // destroyed.
            _rightAnswerHolder.DOScale(Vector3.one, .5f).SetEase(Ease.OutBack).SetLink(_rightAnswerHolder.gameObject);
        }

        private void HideRightAnswer()
        {
            _rightAnswerHolder.DOScale(Vector3.zero, .5f).SetEase(Ease.InBack).SetLink(_rightAnswerHolder.gameObject);
        }

        private IEnumerator DestroyButton(AnswerButton button, float destroyDelay = 0f, Action callback = null, bool? isCorrect = null)
        {
            // Skips bubbles that are already destroyed or no longer active.
            if (button == null) yield break;
            if (!button.IsActive) yield break;
            
            // Unsubscribed first, so a bubble that is being destroyed cannot score another tap.
            button.OnClick -= CheckCorrect;
            
            button.DestroyWithDelay(destroyDelay, isCorrect);

            // The callback runs one frame later, after DestroyWithDelay has started.
            yield return null;
            
            callback?.Invoke();
        }

        private void CreateAnswerBubbles()
        {
            if (_spawnAnswersCoroutine != null) StopCoroutine(_spawnAnswersCoroutine);
            var allAnswers = _hotkeysData.GetAllAvailableAnswers();
            
            // Each answer is spawned _rightAnswersCount times; for example, 4 answers with the
            // default of 3 give 12 bubbles.
            for (int j = 0; j < _rightAnswersCount; j++)
            {
                foreach (var answer in allAnswers)
                {
                    // Picks a random point in the rectangle spanned by the two border transforms,
                    // at the holder's depth.
                    Vector3 pos = new Vector3(
                        UnityEngine.Random.Range(_leftBubbleBorder.position.x, _rightBubbleBorder.position.x),
                        UnityEngine.Random.Range(_leftBubbleBorder.position.y, _rightBubbleBorder.position.y),
                        _answersHolder.position.z
                    );
                    var btn = Instantiate(_answerButtonPrefab, pos, Quaternion.identity, _answersHolder);
                    btn.Init(answer);
                    btn.OnClick += CheckCorrect;
                    
                    // Created hidden; SpawnBubblesWithDelay reveals them one at a time.
                    btn.gameObject.SetActive(false);
                    _spawnedButtons.Add(btn);
                }
            }
            
            // Shuffled so the reveal order mixes the answers instead of following the answer list.
            this.Randomize(_spawnedButtons);
            _spawnAnswersCoroutine = StartCoroutine(SpawnBubblesWithDelay());
        }

        private IEnumerator SpawnBubblesWithDelay()
        {
            // Releases one hidden bubble every 0.3 to 1 s, passing over bubbles already shown or
            // destroyed.
            foreach (var btn in _spawnedButtons)
            {
                if (btn == null) continue;
                
                if (btn.gameObject.activeInHierarchy) continue;
                
                btn.gameObject.SetActive(true);
                btn.gameObject.GetComponent<BubbleMovement>().ResumeMove();
                
                yield return new WaitForSeconds(UnityEngine.Random.Range(.3f, 1f));
            }
        }

        private void CheckCorrect(AnswerButton button)
        {
            // Only the whole answer counts, as Update compares escaped bubbles.
            bool isCorrectAnswer = _currentQuestion.CorrectAnswer.Equals(button.AnswerText);

            // A correct tap advances the round. A wrong one costs 1 HP, which may end the minigame
            // at zero.
            if (isCorrectAnswer)
            {
                _correctCounter++;
                InformCorrection();
            }
            else
            {
                DecreaseHp(1);
                InformError();
            }
            
            StartCoroutine(DestroyButton(button, callback: CheckRoundIsEnded, isCorrect: isCorrectAnswer));
        }

        private void ClearOtherButtons()
        {
            if (_spawnAnswersCoroutine != null)
                StopCoroutine(_spawnAnswersCoroutine);
            
            foreach (var btn in _spawnedButtons)
            {
                // Each bubble goes after a random 0.5 to 1 s delay. The list is emptied right
                // away, so Update and the end check stop seeing these bubbles.
                StartCoroutine(DestroyButton(btn, UnityEngine.Random.Range(.5f, 1f)));
            }

            _spawnedButtons.Clear();
        }

        private IEnumerator PlayRightAnswersSequence()
        {
            // Locks the rules panel while the answers replay.
            _rulesPanelButton.interactable = false;
            
            int counter = 0;
            // Replays every question in the shuffled order, each with only its correct answer
            // bubble. That bubble is not wired to CheckCorrect, so it cannot score.
            foreach (var q in _availableQuestions)
            {
                SetQuestionText($"Команда {counter + 1}/{_hotkeysData.Questions.Count}", q.QuestionText ?? "");
                
                yield return new WaitForSeconds(1.5f);
            
                // Starts at the answer panel's x and the left border's height.
                Vector3 pos = new Vector3(
                    _rightAnswerHolder.transform.position.x,
                    _leftBubbleBorder.position.y,
                    _answersHolder.position.z
                );
                var bubble = Instantiate(_answerButtonPrefab, pos, Quaternion.identity, _answersHolder);
                bubble.Init(q.CorrectAnswer);
                
                yield return new WaitForEndOfFrame();

                if (bubble.TryGetComponent<BubbleMovement>(out var movement))
                    movement.Speed = movement.Speed * 2;
                    
                // Waits until the bubble has reached the screen center and been destroyed.
                yield return StartCoroutine(AnimateFinishSpawnedButtons(bubble));
            
                yield return new WaitForSeconds(0.5f);
                
                counter++;
            }

            gameStarted = false;

            // Runs the flowchart's CompleteMgBlock and calls CompleteMinigame when that block
            // finishes.
            _flowChart.ExecuteBlock(_flowChart.FindBlock("CompleteMgBlock"), 0, CompleteMinigame);
            
            yield return null;
        }

        private IEnumerator AnimateFinishSpawnedButtons(AnswerButton bubble)
        {
            bubble.GetComponent<BubbleMovement>().ResumeMove();
            
            // Loops once per frame until the bubble object is destroyed.
            while (bubble != null)
            {
                // Takes the screen center in pixels and converts it to world space each frame at
                // the near clip plane; the bubble is destroyed as correct once its y reaches that
                // point.
                var screenCenter = new Vector3(
                    Screen.width / 2,
                    Screen.height / 2, 
                    Camera.main.nearClipPlane
                );
                var finishPoint = Camera.main.ScreenToWorldPoint(screenCenter);

                if (bubble.transform.position.y >= finishPoint.y)
                {
                    StartCoroutine(DestroyButton(bubble, isCorrect: true));
                }
                
                yield return null;
            }
        }

        private void SetQuestionText(string title, string text)
        {
            // The old text fades out while the popup shows. After 1.5 s the callback writes the
            // new text and fades it back in.
            _questionTextHolder.DOFade(0f, 0.5f);

            _popupWindow.SetContent(title, text);
            _popupWindow.ShowAndHide(1.5f, () =>
            {
                // Tints the title with a rich-text color tag; for example, opaque white becomes
                // <color=#FFFFFFFF>.
                _questionTextHolder.text = $"<color=#{ColorUtility.ToHtmlStringRGBA(_commandTextColor)}>" 
                                           + $"{title}</color>"
                                           + "\n" + text;
                _questionTextHolder.DOFade(1f, 0.3f);
            });
        }

        protected override void EndMinigame()
        {
            // Stops the round checks and removes any remaining bubbles first.
            _roundIsPlaying = false;
            ClearOtherButtons();

            // Counts as a failure when at least _deltaForExecuteFailMgBlock HP were lost or HP
            // reached 0; when the fail block completes, the answer replay starts.
            if ((_hotkeysData.StartHp - _currentHp) >= _deltaForExecuteFailMgBlock || _currentHp == 0)
            {
                _flowChart.ExecuteBlock(_flowChart.FindBlock("FailMgBlock"), 0,
                    () =>
                    {
                        StartCoroutine(PlayRightAnswersSequence());
                    });
            }
            else
            {
                base.EndMinigame();
            }
        }

        private void DecreaseHp(int count)
        {
            _currentHp -= count;
            // Clamped to 0..StartHp, so the shown count never goes negative.
            _currentHp = Mathf.Clamp(_currentHp, 0, _hotkeysData.StartHp);
            _hpText.text = $"{_currentHp}/{_hotkeysData.StartHp}";
            UpdateHpTextColor();

            // Reaching 0 ends the minigame at once, even in the middle of a round.
            if (_currentHp <= 0)
            {
                EndMinigame();
            }
        }

        void UpdateHpTextColor()
        {
            // The first entry in list order whose MaxHealthCount is at least the current HP sets
            // both colors; for example, with entries 3 and 10 and HP 2, the first one wins. If no
            // entry matches, the colors stay as they were.
            foreach (var hpColor in _hotkeysData.HealthCountColors)
            {
                if	(_currentHp <= hpColor.MaxHealthCount)
                {
                    _hpText.color = hpColor.HealthTextColor;
                    _hpImage.color = hpColor.HealthTextColor;
                    break;
                }
            }
        }
    }

}
