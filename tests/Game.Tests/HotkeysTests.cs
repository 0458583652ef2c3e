/*
 * Tests the hotkey bubble minigame. Each question shows a command, and answer bubbles rise from
 * between a left and a right bottom border towards a top point. The constructor sets three lives
 * with text colours chosen by health, two questions (Copy and Paste), and the popup, text and
 * container objects the game reads. Tests wait for the numbered question label, then press bubbles
 * by their text with Hit, and read the lives text, the right-answer panel and the Mark labels. The
 * question order is not fixed, so tests read the question text to choose the right or wrong
 * answer.
 */
using System.Collections.Generic;
using System.Linq;
using PrivaVex.Minigames.elbetia;
using PrivaVex.Minigames.QuizBase;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Example.MainScene;
using static Game.Tests.Quiz;

namespace Game.Tests
{
    /// <summary>Two commands, Copy and Paste; bubbles rise from the bottom of the screen.</summary>
    public class HotkeysTests : GameTest
    {
        private readonly MinigamePrefab<HotkeysMinigame, HotkeysData> _minigame;

        public HotkeysTests()
        {
            _minigame = new MinigamePrefab<HotkeysMinigame, HotkeysData>("Hotkeys");
            var main = _minigame.Main;
            // Local helper that makes a named child of MainParent at an anchored position, used
            // for the three bubble limits.
            Transform Point(string name, float x, float y)
            {
                var point = Child(main, name);
                ((RectTransform)point.transform).anchoredPosition = new Vector2(x, y);
                return point.transform;
            }

            var rightAnswer = Child(main, "RightAnswer");
            // As the later tests assert, 3 of 3 lives show green and 2 lives show red.
            _minigame.Data.Set("StartHp", 3).Set("HealthCountColors", new[] { new HealthColor { MaxHealthCount = 2, HealthTextColor = Color.red }, new HealthColor { MaxHealthCount = 3, HealthTextColor = Color.green } })
                .Set("Questions", new List<Question> { new Question { QuestionText = "Copy", CorrectAnswer = "Ctrl+C" }, new Question { QuestionText = "Paste", CorrectAnswer = "Ctrl+V" } });
            _minigame.Game.Set("_popupWindow", Popup(main, "Popup")).Set("_hpText", Text(main, "Hp")).Set("_hpImage", Child(main, "HpImage", typeof(Image)).GetComponent<Image>())
                .Set("_questionTextHolder", Text(main, "Question")).Set("_questionFrameImage", Child(main, "QuestionFrame", typeof(CanvasGroup)).GetComponent<CanvasGroup>())
                .Set("_rightAnswerHolder", rightAnswer.transform).Set("_rightAnswerText", Text(rightAnswer.transform, "Text"))
                .Set("_answersHolder", Child(main, "Answers").transform).Set("_answerButtonPrefab", AnswerPrefab(bubble: true))
                .Set("_leftBubbleBorder", Point("Left", -300, -400)).Set("_rightBubbleBorder", Point("Right", 300, -350)).Set("_topMaxPoint", Point("Top", 0, 1500));
        }

        private static string Question(HotkeysMinigame game) => game.transform.Find("MainParent/Question").GetComponent<TMP_Text>().text;
        private static TMP_Text Hp(HotkeysMinigame game) => game.transform.Find("MainParent/Hp").GetComponent<TMP_Text>();

        /// <summary>Presses the rising bubbles that read the answer, as they appear, until enough are hit.</summary>
        private static bool Hit(HotkeysMinigame game, string answer, int times)
        {
            // The set records every pressed bubble, so the per-frame check presses each bubble
            // once and stops at the requested count.
            var hit = new HashSet<AnswerButton>();
            // Polled every frame for up to 15 s; it returns false if not enough matching active
            // bubbles appear in time.
            return Host.RunUntil(() =>
            {
                foreach (var bubble in game.transform.Find("MainParent/Answers").GetComponentsInChildren<AnswerButton>())
                    if (hit.Count < times && bubble.IsActive && bubble.AnswerText == answer && hit.Add(bubble))
                        Press(bubble);
                return hit.Count == times;
            }, 15);
        }

        [Fact]
        public void StartedAlsoByTheCommandEachCommandSpawnsItsBubblesOnceAndHittingTheRightOnesWinsTheGame()
        {
            var scene = Boot();
            var game = _minigame.Load(scene);
            Assert.Equal("3/3", Hp(game).text);
            for (int round = 1; round <= 2; round++)
            {
                // The label shows the round out of two; 2.1 s after it appears, six bubbles are
                // under Answers.
                Assert.True(Host.RunUntil(() => Question(game).Contains($"Команда {round}/2"), 10));
                Host.Run(2.1f);
                Assert.Equal(6, game.transform.Find("MainParent/Answers").childCount);
                // Three hits of the right answer finish a round, and the next round's label then
                // appears.
                Assert.True(Hit(game, Question(game).EndsWith("Copy") ? "Ctrl+C" : "Ctrl+V", 3));
            }

            Wins(game);
            // The lives are unchanged and only the start and complete labels were recorded, so no
            // error block ran.
            Assert.Equal("3/3", Hp(game).text);
            Assert.Equal(new[] { "StartMgBlock", "CompleteMgBlock" }, Mark.Marks);
        }

        [Fact]
        public void ABubbleThatIsOnlyPartOfTheAnswerIsWrong()
        {
            // Ctrl+Esc contains Esc, so the test checks that an Esc bubble counts only for Cancel.
            _minigame.Data.Set("Questions", new List<Question> { new Question { QuestionText = "Start menu", CorrectAnswer = "Ctrl+Esc" }, new Question { QuestionText = "Cancel", CorrectAnswer = "Esc" } });
            var scene = Boot();
            var game = _minigame.Load(scene, startCommand: false);
            Host.RunUntil(() => Question(game).Contains("Команда 1/2"));
            // If Cancel comes first, three Esc hits answer it; in the Start menu round that
            // follows, one Esc hit costs a life.
            if (Question(game).EndsWith("Cancel"))
            {
                Assert.True(Hit(game, "Esc", 3));
                Assert.True(Host.RunUntil(() => Question(game).Contains("Команда 2/2"), 10));
            }

            Assert.True(Hit(game, "Esc", 1));
            Assert.Equal("2/3", Hp(game).text);
        }

        [Fact]
        public void RightBubblesThatEscapeCostLivesAndTheAnswerIsShown()
        {
            // The top point is moved down to y = -240 before boot, so right bubbles reach it
            // without being pressed.
            _minigame.Prefab.transform.Find("MainParent/Top").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -240);
            _minigame.Data.Set("StartHp", 6);
            var scene = Boot();
            var game = _minigame.Load(scene, startCommand: false);
            Host.RunUntil(() => Question(game).Contains("Команда 1/2"));
            var answer = Question(game).EndsWith("Copy") ? "Ctrl+C" : "Ctrl+V";
            var panel = game.transform.Find("MainParent/RightAnswer");

            Assert.True(Host.RunUntil(() => panel.localScale.x > 0.9f, 15));
            Assert.Equal($"Правильный ответ: \n<b>{answer}</b>", panel.GetComponentInChildren<TMP_Text>().text);
            // Three escaped right bubbles cost three of six lives, and each one runs the error
            // block.
            Assert.Equal("3/6", Hp(game).text);
            Assert.Equal(3, Mark.Marks.Count(m => m == "ErrorInMgBlock"));
        }

        [Fact]
        public void WrongHitsCostLivesColouredByHealthAndAtZeroTheGameFailsAndReplaysEveryAnswer()
        {
            var scene = Boot();
            var game = _minigame.Load(scene, startCommand: false);
            Host.RunUntil(() => Question(game).Contains("Команда 1/2"));
            var wrong = Question(game).EndsWith("Copy") ? "Ctrl+V" : "Ctrl+C";
            Assert.Equal(Color.green, Hp(game).color);
            // One wrong hit leaves 2 lives in red; two more wrong hits bring the lives to 0 and
            // run the fail block.
            Assert.True(Hit(game, wrong, 1));
            Assert.Equal(("2/3", Color.red), (Hp(game).text, Hp(game).color));
            Assert.True(Hit(game, wrong, 2));
            Assert.Equal("0/3", Hp(game).text);
            Assert.Contains("FailMgBlock", Mark.Marks);

            // After the failure, the text of each active, non-empty bubble is collected until the
            // complete block runs.
            var replayed = new List<string>();
            Assert.True(Host.RunUntil(() =>
            {
                foreach (var bubble in game.transform.Find("MainParent/Answers").GetComponentsInChildren<AnswerButton>())
                    if (!replayed.Contains(bubble.AnswerText) && bubble.IsActive && bubble.AnswerText != "")
                        replayed.Add(bubble.AnswerText);
                return Mark.Marks.Contains("CompleteMgBlock");
            }, 20));
            // Both right answers are replayed, whatever their order.
            Assert.Equal(new[] { "Ctrl+C", "Ctrl+V" }, replayed.OrderBy(a => a));
        }
    }
}
