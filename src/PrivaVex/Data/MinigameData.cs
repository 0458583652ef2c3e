/*
 * Minigame config asset plus the serializable structs it stores. MinigameData chooses between a
 * time limit and an allowed share of error points, holds finish-screen texts, rules, helper texts
 * and tutorial stages, and holds two attempt thresholds. FinishMinigameScreen pairs a title with a
 * character comment. MinigameTutorial describes one tutorial step: whether to show a highlight
 * circle and a hand, where they go, the rule text, the animation, the image, and a message to send
 * to the minigame. MinigameTutorialStages groups the steps of one stage into a list. Apart from
 * the public shownTutorial flag and the tutorial list, data is read through getters.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivaVex.Data
{
    /// <summary>
    /// Serializable so lists of these screens can be edited in the inspector.
    /// </summary>
    [System.Serializable]
    public struct FinishMinigameScreen
    {
        /// <summary>
        /// The screen's heading and the text the character says on it.
        /// </summary>
        public string title, characterComment;

        public FinishMinigameScreen(string title, string characterComment)
        {
            this.title = title;
            this.characterComment = characterComment;
        }
    }

    /// <summary>
    /// One tutorial step; every field is public, so the inspector edits it directly.
    /// </summary>
    [System.Serializable]
    public struct MinigameTutorial
    {
        public bool enableCircle;
        public bool enableHand;
        public bool slidePanelDown;
        public bool hideSkipButton;
        /// <summary>
        /// The highlight circle's position and size, used when enableCircle is set.
        /// </summary>
        public Vector2 circlePosition;
        public Vector2 circleSizeDelta;
        [TextArea(3, 20)] public string ruleText;
        public string animationName;
        public Sprite image;
        public Vector2 handLocalPosition;
        /// <summary>
        /// Message sent to the minigame for this step.
        /// </summary>
        public string sendMinigameMessage;
        public bool applyScreenshot;
        public bool applyAllChanges;

        public MinigameTutorial(bool enableCircle, bool enableHand, bool slidePanelDown, bool hideSkipButton,
            Vector2 circlePosition, Vector2 circleSizeDelta,
            string ruleText, string animationName, Sprite image, Vector2 handLocalPosition,
            string sendMinigameMessage, bool applyScreenshot, bool applyAllChanges)
        {
            this.enableCircle = enableCircle;
            this.enableHand = enableHand;
            this.slidePanelDown = slidePanelDown;
            this.hideSkipButton = hideSkipButton;
            this.circlePosition = circlePosition;
            this.circleSizeDelta = circleSizeDelta;
            this.ruleText = ruleText;
            this.animationName = animationName;
            this.image = image;
            this.handLocalPosition = handLocalPosition;
            this.sendMinigameMessage = sendMinigameMessage;
            this.applyScreenshot = applyScreenshot;
            this.applyAllChanges = applyAllChanges;
        }
    }

    [System.Serializable]
    public struct MinigameTutorialStages
    {
        /// <summary>
        /// The ordered tutorial steps of a single stage.
        /// </summary>
        public List<MinigameTutorial> stageTutorials;

        public MinigameTutorialStages(List<MinigameTutorial> stageTutorials)
        {
            this.stageTutorials = stageTutorials;
        }
    }

    [CreateAssetMenu(menuName = "Minigames/MinigameData", fileName = "MinigameData")]
    public class MinigameData : BaseData
    {
        /// <summary>
        /// Decides which headed group below applies: the time limit or the error-points share.
        /// </summary>
        [SerializeField] protected bool _timeDependentGame;

        /// <summary>
        /// Time limit used when the game is time dependent; 120 unless changed in the inspector.
        /// </summary>
        [Header("IF TIME DEPENDENT:")] [SerializeField] protected float _timeLimit = 120;
        [SerializeField] protected bool showWinLoseScreen = true;

        /// <summary>
        /// A share from 0 to 1, used when the game is not time dependent.
        /// </summary>
        [Header("IF NOT TIME DEPENDENT:")] [SerializeField] [Range(0f, 1f)]
        protected float _errorPointsLose;

        [SerializeField] protected GameObject helperCharacterPrefab;
        [SerializeField] protected List<FinishMinigameScreen> _finishMinigameScreenData;
        [SerializeField] protected List<MinigameRules> _minigameRules;
        [SerializeField] protected List<MinigameHelps> _helperText;
        /// <summary>
        /// Public and created with a capacity of 1; it starts empty, with no entries in it.
        /// </summary>
        public List<MinigameTutorialStages> _minigameTutorialStagesList = new(1);
        /// <summary>
        /// The first threshold is 1 and the second is 2, so by default a hint comes before the
        /// right answers.
        /// </summary>
        [SerializeField] private int _attemptsToShowHints = 1;
        [SerializeField] private int _attemptsToShowRightAnswersAndEndMG = 2;

        /// <summary>
        /// A public flag kept on the shared asset, so every user of this asset reads and writes the
        /// same value.
        /// </summary>
        public bool shownTutorial;

        public bool TimeDependentGame => _timeDependentGame;
        public float TimeLimit => _timeLimit;
        public float ErrorPointsLose => _errorPointsLose;
        public bool ShowWinLoseScreen => showWinLoseScreen;
        public GameObject HelperCharacterPrefab => helperCharacterPrefab;
        public List<FinishMinigameScreen> FinishMinigameScreenData => _finishMinigameScreenData;
        public List<MinigameRules> MinigameRules => _minigameRules;
        public List<MinigameHelps> HelperText => _helperText;
        public int AttemptsToShowHints => _attemptsToShowHints;
        public int AttemptsToShowRightAnswersAndEndMG => _attemptsToShowRightAnswersAndEndMG;
    }
}
