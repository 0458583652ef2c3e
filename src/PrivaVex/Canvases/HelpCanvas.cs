/*
 * Hosts the helper character that explains minigames. It shows a help button, a speech panel whose
 * text comes from the current minigame, and a full-screen blocker that both blocks input and
 * advances tutorial steps. StartTutorial walks a list of MinigameTutorial steps in a coroutine and
 * waits on each until a blocker click sets skip. EndTutorial, wired to the skip button, cuts the
 * tutorial short. textEnabled and buttonEnabled make repeated show and hide calls skip the clips.
 * Show(GameObject) must spawn a character before help text is shown, since the text methods
 * animate that character.
 */
using System;
using System.Collections.Generic;
using PrivaVex.Data;
using Fungus;
using Spine;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
#pragma warning disable CS0067
#pragma warning disable CS0649
#pragma warning disable CS0169

namespace PrivaVex.Canvases
{
    public class HelpCanvas : CanvasCL
    {
        /// <summary>
        /// Raised on every blocker click, alongside setting skip.
        /// </summary>
        public event Action OnBlockerClicked;
        
        private const string ShowHelpButtonAnimName = "HelperAppear";
        private const string HideHelpButtonAnimName = "HelperDisappear";
        private const string ShowHelpTextAnimName = "HelperTalk";
        private const string HideHelpTextAnimName = "HelperStopTalk";
        
        [SerializeField]
        private Button helperButton;

        [SerializeField]
        private RectTransform _circle;
        [SerializeField] private Animation helpDialogAnimation;
        [SerializeField] private Animation wholeCanvasAnimation;

        [SerializeField] private Transform characterParent;
        
        [SerializeField] private SuperTextMesh helpText;

        private HelperCharacter currentCharacter;

        private Coroutine _tutorialCoroutine;
        
        private bool textEnabled;
        /// <summary>
        /// Starts true so that Init's HideHelpButton really plays the hide clip and records the
        /// button as hidden.
        /// </summary>
        private bool buttonEnabled = true;
        private bool circleEnabled;

        [SerializeField]
        private Button blockerButton;
        [SerializeField]
        private Button skipTutorialButton;
        [SerializeField]
        private GameObject handObject;

        [SerializeField] private Image tutorialScreenshot;
        
        [SerializeField] private RectTransform helpTextPanel;

        private bool skip;

        internal override System.Collections.IEnumerator Init()
        {
            if (helperButton != null)
            {
                helperButton.onClick.AddListener(ClickButton);
            }

            if (blockerButton != null)
            {
                // The click sets skip, which the tutorial loop polls each frame.
                blockerButton.onClick.AddListener(() =>
                {
                    skip = true;
                    OnBlockerClicked?.Invoke();
                });
                blockerButton.gameObject.SetActive(false);
                skipTutorialButton.gameObject.SetActive(false);

                skip = false;
            }

            if (skipTutorialButton != null)
            {
                skipTutorialButton.onClick.AddListener(EndTutorial);
            }
            
            HideHelpButton();
            
            // Init has no yield, so the setup above runs as soon as it is called; the base
            // enumerator is handed back for the caller to run.
            return base.Init();
        }

        internal void StartTutorial(List<MinigameTutorial> tutorials, Action onComplete)
        {
            Debug.Log("start_tutorial");
            // A new tutorial replaces a running one, and the replaced run's onComplete never
            // fires.
            if(_tutorialCoroutine != null)
                StopCoroutine(_tutorialCoroutine);
            _tutorialCoroutine = StartCoroutine(TutorialCoroutine());

            System.Collections.IEnumerator TutorialCoroutine()
            {
                // The minigame is read once when the coroutine starts. With none, the coroutine
                // ends without calling onComplete.
                var minigame = ((MinigameCanvas) _mainCanvasManager.GetCanvas(typeof(MinigameCanvas))).CurrentMinigame;
                if (minigame == null)
                {
                    yield break;
                }

                skipTutorialButton.gameObject.SetActive(true);
                blockerButton.gameObject.SetActive(true);
                
                for(int i = 0; i < tutorials.Count; i++)
                {
                    var tutorial = tutorials[i];
                    ShowHelpText(tutorial.ruleText, true);
                    // An empty message means the step sends nothing to the minigame.
                    if (tutorial.sendMinigameMessage != string.Empty && minigame != null)
                        minigame.onTutorialMessage.Invoke(tutorial.sendMinigameMessage);
                    skipTutorialButton.gameObject.SetActive(!tutorial.hideSkipButton);
                    minigame.ChangeTutorialPicture(tutorial.image);
                    // slidePanelDown drops the panel 380 units below its anchor; otherwise it sits
                    // at the anchor.
                    helpTextPanel.anchoredPosition = tutorial.slidePanelDown ? new Vector3(0, -380, 0) : Vector3.zero;
                    yield return new WaitForSeconds(0.5f);
                    // skip is reset after the pause, so a click on the previous step or during the
                    // pause does not skip this one.
                    skip = false;
                    while (!skip)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }

                minigame.DisableTutorialPicture();
                HideHelpText();
                skipTutorialButton.gameObject.SetActive(false);
                blockerButton.gameObject.SetActive(false);
                // A one-second pause after the panel and buttons are hidden, before control
                // returns.
                yield return new WaitForSeconds(1);
                onComplete();
            }
        }
        /// <summary>
        /// Stops the tutorial and cleans up, but the onComplete given to StartTutorial is never
        /// called. With no current minigame it returns early and leaves any running tutorial
        /// untouched.
        /// </summary>
        internal void EndTutorial()
        {
            var minigame = ((MinigameCanvas) _mainCanvasManager.GetCanvas(typeof(MinigameCanvas))).CurrentMinigame;
            if (minigame == null)
            {
                return;
            }
            minigame.DisableTutorialPicture();
            HideHelpText();
            if(_tutorialCoroutine != null)
                StopCoroutine(_tutorialCoroutine);
            skip = false;
            skipTutorialButton.gameObject.SetActive(false);
            blockerButton.gameObject.SetActive(false);
        }

        private void ClickButton()
        {
            // Clicks are ignored while text is open. The minigame's ShowHelp calls back with an
            // index into the current stage's stageHelps, then with an end callback that closes the
            // text.
            if (!textEnabled)
            {
                var minigame = ((MinigameCanvas) _mainCanvasManager.GetCanvas(typeof(MinigameCanvas))).CurrentMinigame;
                if (minigame == null)
                {
                    return;
                }

                minigame.ShowHelp(
                    (i) => ShowHelpText(minigame._data.HelperText[minigame._currentStage].stageHelps[i], true),
                    () =>
                    {
                        HideHelpText();
                        minigame.OnHelpEnd();
                    });
            }
        }

        internal void ShowHelpButton()
        {
            if (buttonEnabled)
                return;
            helpDialogAnimation.Play(ShowHelpButtonAnimName);
            buttonEnabled = true;
        }
        internal void HideHelpButton()
        {
            if (!buttonEnabled)
                return;
            helpDialogAnimation.Play(HideHelpButtonAnimName);
            buttonEnabled = false;
        }
        /// <summary>
        /// Only the first call plays the talk clip and starts the looping lipsync animation on
        /// track 0. Later calls while the text is open just swap the text. blockControls decides
        /// whether the blocker is active.
        /// </summary>
        internal void ShowHelpText(string text, bool blockControls)
        {
            if (!textEnabled)
            {
                helpDialogAnimation.Play(ShowHelpTextAnimName);
                currentCharacter._skeleton.AnimationState.SetAnimation(0, currentCharacter._data.FallbackLipsyncAnimation, true);
            }
            
            textEnabled = true;
            helpText.text = text;
            blockerButton.gameObject.SetActive(blockControls);
        }
        /// <summary>
        /// Mirrors ShowHelpText: the clip and the idle animation play only if text was open, but
        /// the blocker is always turned off.
        /// </summary>
        internal void HideHelpText()
        {
            if (textEnabled)
            {
                helpDialogAnimation.Play(HideHelpTextAnimName);
                currentCharacter._skeleton.AnimationState.SetAnimation(0, currentCharacter._data.FallBackIdleAnimation, true);
            }
            
            textEnabled = false;
            blockerButton.gameObject.SetActive(false);
        }
        
        /// <summary>
        /// The circle clips play on the whole-canvas animation, unlike the button and text clips;
        /// circleEnabled only records the state.
        /// </summary>
        internal void ShowHelpCircle()
        {
            wholeCanvasAnimation.Play("HelperShowCircle");

            circleEnabled = true;
        }
        internal void HideHelpCircle()
        {
            wholeCanvasAnimation.Play("HelperHideCircle");

            circleEnabled = false;
        }
        
        
        
        /// <summary>
        /// Puts a minigame's helper character on the canvas in place of the previous one, then
        /// shows the canvas.
        /// </summary>
        internal void Show(GameObject helperCharacterPrefab)
        {
            // The previous character is destroyed so only one helper exists under characterParent.
            if (currentCharacter != null)
                Destroy(currentCharacter.gameObject);
            currentCharacter = Instantiate(helperCharacterPrefab, characterParent).GetComponent<HelperCharacter>();
            Show(() => { });
        }

        /// <summary>
        /// The help button appears once the base show finishes, before the caller's onComplete
        /// runs.
        /// </summary>
        internal override void Show(Action onComplete)
        {
            base.Show(() =>
            {
                ShowHelpButton();
                onComplete();
            });
        }
    }
}
