/*
 * Plays a two-round choose-the-answer quiz through its UI. The constructor builds the prefab with
 * two questions, two popups, an answers holder and a Check button. Each test boots the main scene
 * and loads the game without the start command. It then presses answers by their text, clicks
 * Check and reads the comment popup. The Mark labels of the Fungus blocks show which outcome ran:
 * a clean run wins, while two failing runs end with the right answers replayed in green.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.FroggyHop.Scripts.Minigames;
using PrivaVex.Data;
using PrivaVex.Minigames.elbetia;
using PrivaVex.Minigames.elbetia.InternerSecurityMinigame;
using PrivaVex.Minigames.QuizBase;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Example.MainScene;
using static Game.Tests.Quiz;

namespace Game.Tests
{
    /// <summary>Round 1 has one right answer and a two-page comment; round 2 has two right answers.</summary>
    public class InternetSecurityTests : GameTest
    {
        /// <summary>
        /// Built anew in the constructor, so each test gets its own prefab and data, which the
        /// tests then load.
        /// </summary>
        private readonly MinigamePrefab<InternetSecurityMinigame, InternetSecurityData> _minigame;

        public InternetSecurityTests()
        {
            _minigame = new MinigamePrefab<InternetSecurityMinigame, InternetSecurityData>("Security");
            var main = _minigame.Main;
            var rules = new MinigameRules.LevelStruct { title = "Choose", rulesText = "" };
            // Enumerable.Range(0, 2) gives one MinigameRules entry per question, each holding the
            // same single rules page. The '&' in the first right comment splits it into two popup
            // pages, "Right" then "Keep it secret".
            _minigame.Data.Set("SelectedButtonColor", Color.yellow)
                .Set("_minigameRules", Enumerable.Range(0, 2).Select(_ => new MinigameRules { stageRules = new List<MinigameRules.LevelStruct> { rules } }).ToList())
                .Set("Questions", new List<MultyAnswerQuestionWithWrong>
                {
                    new MultyAnswerQuestionWithWrong { QuestionText = "Safe password?", Answers = new List<string> { "Long phrase" },
                        WrongVariants = new List<string> { "12345", "qwerty" }, WhenRightComment = "Right&Keep it secret", WhenWrongComment = "No" },
                    new MultyAnswerQuestionWithWrong { QuestionText = "What to share?", Answers = new List<string> { "Nickname", "Hobby" },
                        WrongVariants = new List<string> { "Address" }, WhenRightComment = "Yes", WhenWrongComment = "No" },
                });
            // Popups, holder, prefab, question text and Check button are placed under MainParent.
            // The lookup helpers below find them there by these names.
            _minigame.Game.Set("_popupTaskWindow", Popup(main, "TaskPopup")).Set("_textPopupWindow", Popup(main, "CommentPopup"))
                .Set("_answersHolder", Child(main, "Answers").transform).Set("_answerButtonPrefab", AnswerPrefab())
                .Set("_questionTextHolder", Text(main, "Question")).Set("_checkAnswerButton", Button(main, "Check"));
        }

        /// <summary>
        /// Single throws if no shown button or more than one carries the text, so answer texts must
        /// not repeat among the buttons shown at once.
        /// </summary>
        private static AnswerButton Answer(InternetSecurityMinigame game, string text) =>
            game.transform.Find("MainParent/Answers").GetComponentsInChildren<AnswerButton>().Single(a => a.AnswerText == text);

        private static Button Check(InternetSecurityMinigame game) => game.transform.Find("MainParent/Check").GetComponent<Button>();
        private static PopupTaskWindow Comment(InternetSecurityMinigame game) => game.transform.Find("MainParent/CommentPopup").GetComponent<PopupTaskWindow>();
        private static string Question(InternetSecurityMinigame game) => game.transform.Find("MainParent/Question").GetComponent<TMP_Text>().text;

        /// <summary>
        /// Waits until the question text carries the round label, presses each pick in order and
        /// clicks Check. It then runs 3.1 so the result comment is up before the caller reads it.
        /// </summary>
        private static void Round(InternetSecurityMinigame game, int round, params string[] picks)
        {
            // RunUntil returns false if the label has not appeared within the limit of 5, which
            // fails the test here.
            Assert.True(Host.RunUntil(() => Question(game).Contains($"Раунд {round}/2"), 5));
            foreach (var pick in picks) Press(Answer(game, pick));
            Click(Check(game));
            Host.Run(3.1f);
        }

        [Fact]
        public void RightAnswersInEveryRoundWithTheirCommentsWinTheGame()
        {
            var scene = Boot();
            var game = _minigame.Load(scene, startCommand: false);
            Round(game, 1, "Long phrase");
            // The first page of the split right comment; Continue and the 0.3 run move the popup
            // on to the second page.
            Assert.Equal("Right", Task(Comment(game)));
            Continue(Comment(game));
            Host.Run(0.3f);
            Assert.Equal("Keep it secret", Task(Comment(game)));
            Continue(Comment(game));

            Assert.True(Host.RunUntil(() => Question(game).Contains("Раунд 2/2"), 5));
            Press(Answer(game, "Nickname"));
            // With one of two right answers picked, Check stays disabled. A round needs as many
            // picks as it has right answers.
            Assert.False(Check(game).interactable);
            // Round adds "Hobby" to the already pressed "Nickname", so both right answers are
            // sent.
            Round(game, 2, "Hobby");
            Assert.Equal("Yes", Task(Comment(game)));
            Continue(Comment(game));
            Wins(game);
        }

        [Fact]
        public void OneRightAnswerIsChosenAloneAWrongRoundRestartsTheGameWithHintsAndTheLastAttemptReplaysTheAnswers()
        {
            var scene = Boot();
            var game = _minigame.Load(scene, startCommand: false);
            Assert.True(Host.RunUntil(() => Question(game).Contains("Раунд 1/2"), 5));
            Press(Answer(game, "Long phrase"));
            Press(Answer(game, "12345"));
            // Pressing a second answer in a one-answer round leaves only the latest pick selected.
            Assert.Equal(new[] { "12345" }, game.transform.Find("MainParent/Answers").GetComponentsInChildren<AnswerButton>().Where(a => a.IsSelected).Select(a => a.AnswerText));
            Click(Check(game));
            Host.Run(3.1f);
            Assert.Equal("No", Task(Comment(game)));
            Continue(Comment(game));
            // A wrong first round does not stop the game; round 2 is still played and answered
            // right.
            Round(game, 2, "Nickname", "Hobby");
            Continue(Comment(game));

            Assert.True(Host.RunUntil(() => Question(game).Contains("Раунд 1/2"), 5));
            // After that attempt the game restarts at round 1. The marks show only the start and
            // error blocks have run so far.
            Assert.Equal(new[] { "StartMgBlock", "ErrorInMgBlock" }, Mark.Marks);
            Press(Answer(game, "qwerty"));
            Host.Run(0.6f);
            // After 0.6 the frame of a wrong pick turns red; this hint only appears after an
            // attempt has failed.
            Assert.Equal(Color.red, Answer(game, "qwerty").Get<Image>("_frame").color);
            Click(Check(game));
            Host.Run(3.1f);
            Continue(Comment(game));
            Round(game, 2, "Nickname", "Hobby");
            Continue(Comment(game));

            // The second failing attempt runs FailMgBlock, after which the game replays the right
            // answers.
            Assert.True(Host.RunUntil(() => Mark.Marks.Contains("FailMgBlock"), 5));
            var replayed = new HashSet<string>();
            // Polls on every step and collects each answer whose frame is green, until
            // CompleteMgBlock runs or the limit of 20 passes.
            Assert.True(Host.RunUntil(() =>
            {
                foreach (var answer in game.transform.Find("MainParent/Answers").GetComponentsInChildren<AnswerButton>())
                    if (answer.Get<Image>("_frame").color == Color.green) replayed.Add(answer.AnswerText);
                return Mark.Marks.Contains("CompleteMgBlock");
            }, 20));
            // The set is sorted because HashSet order is not defined. All three right answers of
            // both rounds must have been shown green.
            Assert.Equal(new[] { "Hobby", "Long phrase", "Nickname" }, replayed.OrderBy(a => a));
        }
    }
}
