/*
 * Runs one minigame from setup to its end screen. Init finds the UI parts by name under this
 * object and loads the MinigameData. After a short wait a Fungus flowchart plays the start dialog,
 * and its callback calls StartMinigame, which may queue the tutorial. During play, callers report
 * answers through InformCorrection and InformError. These animate the background, take stars and
 * branch to the error or fail dialogs, while timed games count down in Update. EndMinigame runs
 * the completion dialog, hides the help, shows the win screen and then sets gameCompleted. The
 * stage, level and attempt counters index the rules, tutorial and help lists, and
 * UpdateMinigameRules refreshes the title and rules after each change.
 */
using System;
using System.Collections;
using PrivaVex.Canvases;
using PrivaVex.Data;
using PrivaVex.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


namespace PrivaVex.Gameplay
{
    public class MinigameCl : MonoBehaviour
    {
        /// <summary>
        /// Set in Init. The rules, tutorial stages, help texts, time limit and attempt limit are
        /// all read from it, so Init must run before any member that uses them.
        /// </summary>
        public MinigameData _data;
        protected MinigameCanvas _minigameCanvas;
        protected HelpCanvas _helpCanvas;
        protected StarsController _starsController;
        protected BackgroundAnimationControl _backgroundAnimation;
        protected WinLoseScreen _winLoseScreen;
        protected TextMeshProUGUI _minigameTitle;
        protected ScrollRect _rulesScroll;
        protected Scrollbar _rulesScrollbar;
        protected GameObject _minigameRules;
        protected TextMeshProUGUI _minigameRulesText;
        protected Animation _rulesPanelAnimation;
        protected Animation _mainParentAnimation;
        protected Button _rulesPanelButton;
        protected Button _closeRulesButton;
        protected Button _showTutorialButton;
        protected Image _raycastBlocker;
        /// <summary>
        /// Index of the next help entry passed to ShowHelp callers; it wraps to 0 when it reaches
        /// the help count of the current stage.
        /// </summary>
        protected int helpAttempts = 0;
        /// <summary>
        /// Compared with AttemptsToShowRightAnswersAndEndMG in InformError; in this class only
        /// IncreaseAttempt raises it.
        /// </summary>
        internal int _currentAttempt;
        /// <summary>
        /// _currentStage and _currentLevel index MinigameRules[stage].stageRules[level]; the stage
        /// also indexes the tutorial stage list and HelperText.
        /// </summary>
        internal int _currentStage;
        internal int _currentLevel;

        /// <summary>
        /// Init subscribes OnTutorialMessage, so each string invoked here reaches that overridable
        /// hook.
        /// </summary>
        public UnityEvent<string> onTutorialMessage;

        /// <summary>
        /// Set by StartMinigame and cleared by EndMinigame. Update counts time only while it is
        /// true, and HideRules starts the game only while it is false.
        /// </summary>
        [HideInInspector] public bool gameStarted;
        /// <summary>
        /// Becomes true only at the end of ShowEnd: in the win screen's callback, or right after
        /// the 0.5 s wait when no win screen is shown.
        /// </summary>
        [HideInInspector] public bool gameCompleted;

        /// <summary>
        /// Remaining seconds, loaded from TimeLimit in Init and lowered each frame by
        /// CalculateTimeLimit.
        /// </summary>
        protected float _gameTime;
        /// <summary>
        /// Only read in this class; while true, Update stops the countdown.
        /// </summary>
        protected bool _pause;
        [HideInInspector] public int result;

        /// <summary>
        /// Set in the tutorial's completion callback in ShowTutorial; while false, every
        /// StartMinigame call queues the tutorial again.
        /// </summary>
        protected bool shownTutorial;

        /// <summary>
        /// One slot shared by the change fade and the disable fade, so starting either one stops
        /// the other first.
        /// </summary>
        private Coroutine changeTutorialImageCoroutine;
        protected Image tutorialImage;
        protected Image tutorialImagePrevious;
        protected Image tutorialBgHelperBlocker;

        [Serializable]
        protected struct DebugButtons
        {
            public Button losePointButton;
            public Button correctButton;
            public Button endGameButton;
        }

        /// <summary>
        /// Init skips each button left unassigned; the assigned ones call InformError,
        /// InformCorrection or EndMinigame.
        /// </summary>
        [SerializeField] protected DebugButtons _debugButtons;
        [SerializeField] private Vector2 debugScrollPos;

        /// <summary>
        /// Found by name in AssignReferences; the start, error, fail and complete dialogs run as
        /// blocks looked up by name in it.
        /// </summary>
        protected Fungus.Flowchart _flowChart;

        internal virtual void Init(MinigameData md)
        {
            // Must come first, because every UI field used below is found through it.
            AssignReferences();
            _data = md;
            _gameTime = md.TimeLimit;
            _helpCanvas.Show(md.HelperCharacterPrefab);
            // The tutorial blocker copies the background's sprite, so it shows the same picture
            // behind tutorial pictures.
            tutorialBgHelperBlocker.sprite = _backgroundAnimation.GetComponent<Image>().sprite;
            _rulesPanelAnimation.Play("RulesPanelDefault");
            _currentStage = 0;
            _currentLevel = 0;
            onTutorialMessage.AddListener(OnTutorialMessage);
            // With an empty rules list, the rules and tutorial buttons stay unwired, the blocker
            // is not raised and the slider is not filled, yet the start dialog below is still
            // queued.
            if (md.MinigameRules.Count > 0)
            {
                if (_rulesPanelButton != null)
                    _rulesPanelButton.onClick.AddListener(ShowRules);
                if (_closeRulesButton != null)
                    _closeRulesButton.onClick.AddListener(HideRules);
                if (_showTutorialButton != null)
                    _showTutorialButton.onClick.AddListener(ShowTutorialThroughButton);
                UpdateMinigameRules();
                // Stays on until StartMinigame turns it off after the start dialog.
                TurnOnClickBlocker();
                _starsController.InitSlider();
            }
            else
                Debug.LogError("MINIGAME RULES NOT ASSIGNED - STOPPED LOADING PROCESS");

            if (_debugButtons.losePointButton != null)
                _debugButtons.losePointButton.onClick.AddListener(() => InformError());
            if (_debugButtons.correctButton != null)
                _debugButtons.correctButton.onClick.AddListener(() => InformCorrection());
            if (_debugButtons.endGameButton != null)
                _debugButtons.endGameButton.onClick.AddListener(() => EndMinigame());
            StartCoroutine(ShowStartDialog());
        }

        /// <summary>
        /// The countdown needs the core ready, the game started and unpaused, and a time-dependent
        /// game. When time runs out, EndMinigame clears gameStarted, so the countdown stops after
        /// that call.
        /// </summary>
        protected virtual void Update()
        {
            if (CoreCL.Instance.GameReady && gameStarted && !_pause && _data.TimeDependentGame)
                CalculateTimeLimit();

            // With the cheat menu open, Tab ends the minigame through the normal completion
            // dialog.
            if (CoreCL.Instance.cheatMenuOpened)
            {
                if (Input.GetKeyDown(KeyCode.Tab))
                {
                    EndMinigame();
                }
            }
        }

        /// <summary>
        /// Waits 0.05 s before running StartMgBlock; StartMinigame runs only when that block calls
        /// back.
        /// </summary>
        private IEnumerator ShowStartDialog()
        {
            yield return new WaitForSeconds(0.05f);
            _flowChart.ExecuteBlock(_flowChart.FindBlock("StartMgBlock"), 0, () => StartMinigame());
        }

        /// <summary>
        /// Runs from the start dialog, the start command, HideRules and after the tutorial; a
        /// subclass builds its pieces or first round only on the first run, while gameStarted is
        /// still false. The tutorial is queued only while shownTutorial is false and tutorial
        /// stages exist.
        /// </summary>
        public virtual void StartMinigame()
        {
            // Drops the blocker that Init raised, so input reaches the minigame.
            TurnOffClickBlocker();
            gameStarted = true;
            // ShowTutorialAhead waits one second before starting the tutorial.
            if (!shownTutorial)
                if (_data._minigameTutorialStagesList.Count > 0)
                    StartCoroutine(ShowTutorialAhead());
        }

        private IEnumerator ShowTutorialAhead()
        {
            yield return new WaitForSeconds(1f);
            ShowTutorial();
        }

        private void DebugPos(Vector2 vector2)
        {
            debugScrollPos = vector2;
        }

        /// <summary>
        /// The base version only plays the correct-answer background animation.
        /// </summary>
        internal virtual void InformCorrection()
        {
            _backgroundAnimation.AnimateCorrectAnswer(() => { });
        }

        /// <summary>
        /// Each error costs ErrorPointsLose on the stars slider. While _currentAttempt is below
        /// AttemptsToShowRightAnswersAndEndMG the error dialog runs; otherwise the fail dialog runs
        /// and then ShowRightAnswers. With a limit of 2, attempts 0 and 1 get the error dialog and
        /// attempt 2 gets the fail dialog. This method does not raise _currentAttempt.
        /// </summary>
        internal virtual void InformError()
        {
            (CoreCL.Instance.GetManager(typeof(SoundManager)) as SoundManager).PlaySound(AudioClipType.Error);
            _backgroundAnimation.AnimateIncorrectAnswer(() => { });
            _starsController.LosePoints(_data.ErrorPointsLose);

            if (_currentAttempt < _data.AttemptsToShowRightAnswersAndEndMG)
            {
                ShowErrorDialog();
            }
            else if (_currentAttempt >= _data.AttemptsToShowRightAnswersAndEndMG)
            {
                ShowFailMinigameDialog(() =>
                {
                    StartCoroutine(ShowRightAnswers());
                });
            }
        }

        //Анимация показа правильных решений
        protected virtual IEnumerator ShowRightAnswers()
        {
            Debug.Log("Метод для анимации правильных ответов. Необходимо переопределить в потомке. Если метод не переопеопределен - миниигра завершится");
            yield return null;
            EndMinigame();
        }
        /// <summary>
        /// The optional callback runs when the ErrorInMgBlock dialog finishes.
        /// </summary>
        protected virtual void ShowErrorDialog(Action callback = null)
        {
            _flowChart.ExecuteBlock(_flowChart.FindBlock("ErrorInMgBlock"), 0, callback);
        }
        protected void ShowFailMinigameDialog(Action callback = null)
        {
            _flowChart.ExecuteBlock(_flowChart.FindBlock("FailMgBlock"), 0, callback);
        }

        /// <summary>
        /// Clearing gameStarted first stops the countdown while CompleteMgBlock plays;
        /// CompleteMinigame runs only when that block calls back.
        /// </summary>
        protected virtual void EndMinigame()
        {
            gameStarted = false;
            _flowChart.ExecuteBlock(_flowChart.FindBlock("CompleteMgBlock"), 0, () => CompleteMinigame());
        }

        protected void CompleteMinigame()
        {
            StartCoroutine(ShowEnd());
        }

        /// <summary>
        /// Hides the help canvas and waits 0.5 s. It then shows the win screen with the current
        /// star count when ShowWinLoseScreen is set.
        /// </summary>
        private IEnumerator ShowEnd()
        {
            _minigameCanvas._helpCanvas.Hide(() => { });
            yield return new WaitForSeconds(0.5f);
            if (_data.ShowWinLoseScreen)
            {
                _winLoseScreen.ShowWinScreen(_starsController.GetScore(), _data.FinishMinigameScreenData, () =>
                {
                    gameCompleted = true;
                });
            }
            else
            {
                gameCompleted = true;
            }
        }

        /// <summary>
        /// Subtracts each frame's delta while time is positive; once it is zero or below, the next
        /// frame ends the minigame. A 60 s limit at 60 fps lasts about 3600 frames.
        /// </summary>
        private void CalculateTimeLimit()
        {
            if (_gameTime > 0)
                _gameTime -= Time.deltaTime;
            else
                EndMinigame();
        }

        protected virtual void TurnOnClickBlocker()
        {
            _raycastBlocker.enabled = true;
            // Alpha 1 of 255 keeps the enabled blocker nearly invisible; TurnOffClickBlocker sets
            // alpha 0.
            _raycastBlocker.color = new Color32(0, 0, 0, 1);
        }

        protected virtual void TurnOffClickBlocker()
        {
            _raycastBlocker.enabled = false;
            _raycastBlocker.color = new Color32(0, 0, 0, 0);
        }

        /// <summary>
        /// Raises the blocker and plays the open animation. The rules content is placed at y =
        /// -5000 on every open, rather than kept at its last scroll position.
        /// </summary>
        protected virtual void ShowRules()
        {
            TurnOnClickBlocker();
            _rulesPanelAnimation.Play("RulesPanelOpen");
            _rulesScroll.content.anchoredPosition = new Vector2(0, -5000);
        }

        protected virtual void HideRules()
        {
            TurnOffClickBlocker();
            _rulesPanelAnimation.Play("RulesPanelClose");
            // Closing the rules before the game has started starts it.
            if (!gameStarted)
                StartMinigame();
        }

        /// <summary>
        /// Plays the tutorial for _currentStage. When it finishes, shownTutorial is set, the rules
        /// open and StartMinigame runs again; because the flag is already true, that call queues no
        /// second tutorial.
        /// </summary>
        protected virtual void ShowTutorial()
        {
            _helpCanvas.StartTutorial(_data._minigameTutorialStagesList[_currentStage].stageTutorials, () =>
            {
                shownTutorial = true;
                ShowRules();
                StartMinigame();
            });
        }

        /// <summary>
        /// Hides the rules first, which starts the game if it has not started; a minigame without
        /// tutorial stages shows none. shownTutorial is left unchanged.
        /// </summary>
        protected virtual void ShowTutorialThroughButton()
        {
            HideRules();
            if (_data._minigameTutorialStagesList.Count > 0)
                _helpCanvas.StartTutorial(_data._minigameTutorialStagesList[_currentStage].stageTutorials, () =>
                {
                });
        }

        /// <summary>
        /// The stage is raised and the rules refreshed as the SwitchStageDisable clip starts, not
        /// when it ends. onComplete runs after the clip's length, and this object's own Animation
        /// must hold that clip.
        /// </summary>
        protected virtual void HideCurrentStage(Action onComplete)
        {
            var anim = GetComponent<Animation>();
            StartCoroutine(DelayStageHideForSwitching());

            IEnumerator DelayStageHideForSwitching()
            {
                anim.Play("SwitchStageDisable");
                IncreaseStage();
                yield return new WaitForSeconds(anim.GetClip("SwitchStageDisable").length);
                onComplete();
            }
        }

        /// <summary>
        /// After the SwitchStageEnable clip's length, onComplete runs first. Then, when
        /// needTutorial is true and tutorial stages exist, the tutorial for _currentStage plays and
        /// opens the rules when done. The tutorial list needs an entry at _currentStage.
        /// </summary>
        protected virtual void ShowNewStage(Action onComplete, bool needTutorial = true)
        {
            var anim = GetComponent<Animation>();
            StartCoroutine(DelayStageForSwitching());

            IEnumerator DelayStageForSwitching()
            {
                anim.Play("SwitchStageEnable");
                yield return new WaitForSeconds(anim.GetClip("SwitchStageEnable").length);
                onComplete();
                //Проверяем, будет ли в этой сцене показываться обучение
                if (needTutorial)
                {
                    if (_data._minigameTutorialStagesList.Count > 0)
                        _helpCanvas.StartTutorial(_data._minigameTutorialStagesList[_currentStage].stageTutorials,
                                                  ShowRules);
                }
            }
        }

        /// <summary>
        /// A new stage restarts its levels at 0 and refreshes the title and rules; returns the new
        /// stage.
        /// </summary>
        protected virtual int IncreaseStage()
        {
            _currentStage += 1;
            _currentLevel = 0;
            UpdateMinigameRules();
            return _currentStage;
        }

        protected virtual int IncreaseLevel()
        {
            _currentLevel += 1;
            UpdateMinigameRules();
            return _currentLevel;
        }

        /// <summary>
        /// A new attempt returns to stage 0 but leaves _currentLevel as it was; returns the new
        /// attempt count.
        /// </summary>
        protected virtual int IncreaseAttempt()
        {
            _currentAttempt += 1;
            _currentStage = 0;
            UpdateMinigameRules();
            return _currentAttempt;
        }

        protected virtual void UpdateMinigameRules()
        {
            // An out-of-range stage or level returns without change, so the last shown title and
            // rules stay. With 2 stages, stage 2 is skipped; if stage 0 has 3 rule entries, level
            // 3 is skipped.
            if (_currentStage >= _data.MinigameRules.Count || _currentLevel >= _data.MinigameRules[_currentStage].stageRules.Count)
            {
                return;
            }

            _minigameTitle.text = _data.MinigameRules[_currentStage].stageRules[_currentLevel].title;
            _minigameRulesText.text = _data.MinigameRules[_currentStage].stageRules[_currentLevel].rulesText;
            if (_minigameRules != null)
                Destroy(_minigameRules);
        }

        /// <summary>
        /// Callers get the index before it is raised, so with 3 helps the callbacks see 0, 1, 2, 0
        /// and so on. HelperText needs an entry for _currentStage. The rules button stays locked
        /// until OnHelpEnd. A click on the help canvas's blocker ends the help with onComplete.
        /// </summary>
        public virtual void ShowHelp(Action<int> onStartHelp = null, Action onComplete = null)
        {
            onStartHelp?.Invoke(helpAttempts);
            helpAttempts += 1;
            if (helpAttempts >= _data.HelperText[_currentStage].stageHelps.Count) helpAttempts = 0;
            _rulesPanelButton.interactable = false;
            // The raycast blocker also catches clicks until OnHelpEnd clears raycastTarget.
            _raycastBlocker.raycastTarget = true;
            _helpCanvas.OnBlockerClicked += EndHelp;

            void EndHelp()
            {
                // Unsubscribing first means each ShowHelp call ends only once, on the first
                // blocker click.
                _helpCanvas.OnBlockerClicked -= EndHelp;
                onComplete?.Invoke();
            }
        }

        /// <summary>
        /// Undoes the locks set by ShowHelp; EndHelp does not call it, so the caller has to.
        /// </summary>
        public virtual void OnHelpEnd()
        {
            _rulesPanelButton.interactable = true;
            _raycastBlocker.raycastTarget = false;
        }

        /// <summary>
        /// Empty hook reached through onTutorialMessage; the base version ignores every message.
        /// </summary>
        public virtual void OnTutorialMessage(string message)
        {
        }

        public virtual void ChangeTutorialPicture(Sprite picture)
        {
            // Stops whichever fade holds the shared slot, so only one coroutine writes the image
            // colors.
            if (changeTutorialImageCoroutine != null)
                StopCoroutine(changeTutorialImageCoroutine);

            changeTutorialImageCoroutine = StartCoroutine(SmoothChangeTutorialPicture(picture));
        }

        /// <summary>
        /// The old sprite moves to the back image, which stays fully opaque, while the new sprite
        /// on the front image fades in from alpha 0. With no old sprite, the back image is hidden.
        /// </summary>
        private IEnumerator SmoothChangeTutorialPicture(Sprite picture)
        {
            var currentColor = new Color(1f, 1f, 1f, 0f);
            var previousColor = Color.white;
            
            tutorialBgHelperBlocker.gameObject.SetActive(true);
            
            if(!tutorialImage.gameObject.activeSelf)
                tutorialImage.gameObject.SetActive(true);

            if (tutorialImage.sprite != null)
            {
                tutorialImagePrevious.sprite = tutorialImage.sprite;
                tutorialImage.sprite = picture;
            }
            else
            {
                tutorialImage.sprite = picture;
                tutorialImagePrevious.sprite = null;
            }
            
            if (tutorialImagePrevious.sprite != null)
            {
                tutorialImagePrevious.gameObject.SetActive(true);
            }
            else
            {
                tutorialImagePrevious.gameObject.SetActive(false);
            }
                
            
            tutorialImage.color = currentColor;
            tutorialImagePrevious.color = previousColor;
            
            
            var timeElapsed = 0f;

            // The blend factor grows with elapsed time and is 0 on the first frame. At 60 fps the
            // step is about 0.0167, so after 1 s the factor is 1 × 0.0167 × 50 ≈ 0.83, and the
            // picture is nearly opaque well before the 2 s loop ends.
            while (timeElapsed < 2f)
            {
                currentColor = Color.Lerp(currentColor, Color.white,
                    timeElapsed * Time.deltaTime * 50f);
                
                tutorialImage.color = currentColor;
               
                timeElapsed += Time.deltaTime;

                yield return new WaitForEndOfFrame();
            }
        }

        public virtual void DisableTutorialPicture()
        {
            if (changeTutorialImageCoroutine != null)
                StopCoroutine(changeTutorialImageCoroutine);

            changeTutorialImageCoroutine = StartCoroutine(SmoothDisableTutorialPicture());
        }

        /// <summary>
        /// Turns off the background blocker at once, fades both images toward transparent for 2 s
        /// with the same growing factor, and then deactivates them.
        /// </summary>
        private IEnumerator SmoothDisableTutorialPicture()
        {
            var colorToBeSetTutorial = tutorialImage.color;
            var colorToBeSetPrevious = tutorialImagePrevious.color;

            tutorialBgHelperBlocker.gameObject.SetActive(false);
            
            var timeElapsed = 0f;

            while (timeElapsed < 2f)
            {
                colorToBeSetTutorial = Color.Lerp(colorToBeSetTutorial, new Color(1f, 1f, 1f, 0f),
                    timeElapsed * Time.deltaTime * 50f);

                colorToBeSetPrevious = Color.Lerp(colorToBeSetPrevious, new Color(1f, 1f, 1f, 0f),
                    timeElapsed * Time.deltaTime * 50f);

                tutorialImage.color = colorToBeSetTutorial;
                tutorialImagePrevious.color = colorToBeSetPrevious;

                timeElapsed += Time.deltaTime;

                yield return new WaitForEndOfFrame();
            }

            tutorialImage.gameObject.SetActive(false);
            tutorialImagePrevious.gameObject.SetActive(false);
        }

        /// <summary>
        /// Searches depth-first: each child's name is checked, then its subtree, before the next
        /// sibling, so the first match in that order wins. When nothing matches, the last child's
        /// failed search leaves null, which is what is returned.
        /// </summary>
        private static Transform RecursiveFindChild(Transform parent, string childName)
        {
            Transform child = null; 
            for (int i = 0; i < parent.childCount; i++)
            {
                child = parent.GetChild(i);
                if (child.name == childName)
                {
                    break;
                }
                child = RecursiveFindChild(child, childName);
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }
        
        /// <summary>
        /// Every name must exist somewhere under this object; a missing one yields null, and the
        /// chained GetComponent call then throws. A name used more than once resolves to its first
        /// match in RecursiveFindChild's order.
        /// </summary>
        private void AssignReferences()
        {
            var mainCanvasManager = CoreCL.Instance.GetManager(typeof(MainCanvasManager)) as MainCanvasManager;

            _minigameCanvas = mainCanvasManager.GetCanvas(typeof(MinigameCanvas)) as MinigameCanvas;
            _helpCanvas = mainCanvasManager.GetCanvas(typeof(HelpCanvas)) as HelpCanvas;
            _mainParentAnimation = RecursiveFindChild(transform, "MainParent").GetComponent<Animation>();
            _starsController = RecursiveFindChild(transform, "StarsController").GetComponent<StarsController>();
            _backgroundAnimation = RecursiveFindChild(transform, "MinigameBackground").GetComponent<BackgroundAnimationControl>();
            _winLoseScreen = RecursiveFindChild(transform, "WinLoseWindow").GetComponent<WinLoseScreen>();   
            _minigameTitle = RecursiveFindChild(transform, "MinigameTitle").GetComponent<TextMeshProUGUI>();
            _minigameRulesText = RecursiveFindChild(transform, "RulesText").GetComponent<TextMeshProUGUI>();
            _rulesScroll = RecursiveFindChild(transform, "RulesParent").GetComponent<ScrollRect>();
            _rulesScrollbar = RecursiveFindChild(transform, "Scrollbar").GetComponent<Scrollbar>();
            _rulesPanelAnimation = RecursiveFindChild(transform, "Rules").GetComponent<Animation>();
            _rulesPanelButton = RecursiveFindChild(transform, "Panel").GetComponent<Button>();
            _closeRulesButton = RecursiveFindChild(transform, "CloseButton").GetComponent<Button>();
            _raycastBlocker = RecursiveFindChild(transform, "RaycastBlocker").GetComponent<Image>();    
            _showTutorialButton = RecursiveFindChild(transform, "ShowTutorialButton").GetComponent<Button>();    
            
            tutorialImage = RecursiveFindChild(transform, "TutorialPicture").GetComponent<Image>(); 
            tutorialImagePrevious = RecursiveFindChild(transform, "TutorialPicturePrevious").GetComponent<Image>(); 
            tutorialBgHelperBlocker = RecursiveFindChild(transform, "TutorialBgHelperBlocker").GetComponent<Image>(); 
            _flowChart = RecursiveFindChild(transform, "Flowchart").GetComponent<Fungus.Flowchart>();
        }
    }
}
