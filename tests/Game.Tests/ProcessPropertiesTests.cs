/*
 * Tests a minigame that asks one question answered by one pick from each of two answer groups,
 * joined by a drawn chain. The constructor gives the data one question with two right answers and
 * two groups of two variants each. It then wires popup, containers, texts, group and chain prefabs
 * and Check button. Tests wait for the round label, press picks, click Check and read the chain
 * colour, the answer frames and the Mark labels of the Fungus blocks.
 */
using System.Collections.Generic;
using System.Linq;
using PrivaVex.Minigames.elbetia.ProcessesProperties;
using PrivaVex.Minigames.QuizBase;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;
using static Example.MainScene;
using static Game.Tests.Quiz;

namespace Game.Tests
{
    /// <summary>A running process in memory: one pick in each of two groups.</summary>
    public class ProcessPropertiesTests : GameTest
    {
        private readonly MinigamePrefab<ProcessesPropertiesMinigame, ProcessesPropertiesData> _minigame;

        public ProcessPropertiesTests()
        {
            _minigame = new MinigamePrefab<ProcessesPropertiesMinigame, ProcessesPropertiesData>("Properties");
            var main = _minigame.Main;
            // The question's answers, "Running" and "In memory", are one variant from each group.
            _minigame.Data.Set("RightOutlineColor", Color.green).Set("WrongOutlineColor", Color.red)
                .Set("Questions", new List<MultyAnswerQuestion> { new MultyAnswerQuestion { QuestionText = "A process is", ExtraQuestion = "Pick one of each", Answers = new List<string> { "Running", "In memory" } } })
                .Set("AnswerGroups", new List<AnswerGroup>
                {
                    new AnswerGroup { GroupTitle = "State", AnswerVariants = new List<string> { "Running", "Stopped" } },
                    new AnswerGroup { GroupTitle = "Place", AnswerVariants = new List<string> { "In memory", "On disk" } },
                });
            _minigame.Game.Set("_popupWindow", Popup(main, "Popup")).Set("_chainsContainer", Child(main, "Chains").transform)
                .Set("_answerGroupContainer", Child(main, "Groups", typeof(GridLayoutGroup)).transform).Set("_roundText", Text(main, "Round"))
                .Set("_boldQuestionText", Text(main, "Question")).Set("_questionText", Text(main, "Extra"))
                .Set("_answerGroupPrefab", GroupPrefab()).Set("_chainDrawerPrefab", LinePrefab()).Set("_checkAnswerButton", Button(main, "Check"));
        }

        private static AnswerButton Answer(ProcessesPropertiesMinigame game, string text) =>
            game.transform.Find("MainParent/Groups").GetComponentsInChildren<AnswerButton>().First(a => a.AnswerText == text);

        private static Button Check(ProcessesPropertiesMinigame game) => game.transform.Find("MainParent/Check").GetComponent<Button>();
        /// <summary>
        /// Colour of the first chain line found; it turns green or red after a check.
        /// </summary>
        private static Color Chain(ProcessesPropertiesMinigame game) => game.GetComponentInChildren<UILineRenderer>().color;

        /// <summary>
        /// Waits up to 6 for the round label of the single round, then presses each pick in order.
        /// </summary>
        private static void Picks(ProcessesPropertiesMinigame game, params string[] picks)
        {
            Assert.True(Host.RunUntil(() => game.transform.Find("MainParent/Round").GetComponent<TMP_Text>().text == "Раунд 1/1", 6));
            foreach (var pick in picks) Press(Answer(game, pick));
        }

        [Fact]
        public void PicksThatAreAllAnswersOfTheQuestionWinTheGame()
        {
            var scene = Boot();
            var game = _minigame.Load(scene, startCommand: false);
            Picks(game, "Running");
            // One pick in one group leaves Check disabled; it needs a pick in each group.
            Assert.False(Check(game).interactable);
            Picks(game, "In memory");
            Assert.True(Check(game).interactable);
            var line = game.GetComponentInChildren<UILineRenderer>().Points;
            // The chain's first and fourth points are as far apart vertically as the two picked
            // buttons.
            Assert.Equal(Mathf.Abs(Answer(game, "In memory").transform.position.y - Answer(game, "Running").transform.position.y), Mathf.Abs(line[3].y - line[0].y));
            Assert.Equal("A process is", game.transform.Find("MainParent/Question").GetComponent<TMP_Text>().text);

            Click(Check(game));
            // After 1 the chain is coloured by the result, green for right picks.
            Host.Run(1);
            Assert.Equal(Color.green, Chain(game));
            Wins(game);
        }

        [Fact]
        public void AWrongPickFailsTheRoundHintsEachPickAfterAndTheLastAttemptReplaysTheChain()
        {
            var scene = Boot();
            var game = _minigame.Load(scene, startCommand: false);
            Picks(game, "Stopped", "In memory");
            Click(Check(game));
            Host.Run(1);
            // "Stopped" is wrong, so the chain turns red and the error block runs.
            Assert.Equal(Color.red, Chain(game));
            Assert.True(Host.RunUntil(() => Mark.Marks.Contains("ErrorInMgBlock"), 5));

            Host.Run(0.5f);
            Picks(game, "Stopped");
            Host.Run(0.6f);
            // After the failure, a wrong pick's frame turns red 0.6 after it is pressed.
            Assert.Equal(Color.red, Answer(game, "Stopped").Get<Image>("_frame").color);
            Picks(game, "On disk");
            Click(Check(game));
            // The second wrong check runs FailMgBlock; the replay then shows the chain green
            // before CompleteMgBlock.
            Assert.True(Host.RunUntil(() => Mark.Marks.Contains("FailMgBlock"), 6));
            Assert.True(Host.RunUntil(() => Chain(game) == Color.green, 8));
            Assert.True(Host.RunUntil(() => Mark.Marks.Contains("CompleteMgBlock"), 10));
        }
    }
}
