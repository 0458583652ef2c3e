/*
 * Tests a matching quiz in which the player links each item in one group to an item in another,
 * and lines show the pairs. The constructor builds one prefab: a question with two groups of two
 * answers, one correspondence colour per correct pair, and green and red outline colours for right
 * and wrong lines. The tests then press answers in pairs, read the colours of the drawn lines and
 * follow the block marks over time. The first test covers a win. The second covers a failed check,
 * the colour hint and a final failed attempt that replays the correct pairs.
 */
using System.Collections.Generic;
using System.Linq;
using PrivaVex.Minigames.elbetia.ProcessesMinigame;
using PrivaVex.Minigames.elbetia.ProcessesProperties;
using PrivaVex.Minigames.QuizBase;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;
using static Example.MainScene;
using static Game.Tests.Quiz;

namespace Game.Tests
{
    /// <summary>Parts CPU and Disk pair with the jobs Compute and Store.</summary>
    public class ProcessesTests : GameTest
    {
        /// <summary>
        /// Built fresh for each test by the constructor, so settings made in one test do not carry
        /// into another.
        /// </summary>
        private readonly MinigamePrefab<ProcessesMinigame, ProcessesData> _minigame;

        public ProcessesTests()
        {
            _minigame = new MinigamePrefab<ProcessesMinigame, ProcessesData>("Processes");
            var main = _minigame.Main;
            // Each correspondence lists the two answers that belong together, and its colour is
            // the hint shown later (cyan for CPU with Compute). The outline colours are what the
            // lines turn after a check.
            _minigame.Data.Set("RightOutlineColor", Color.green).Set("WrongOutlineColor", Color.red).Set("Questions", new List<QuestionWithCorrespondence>
            {
                new QuestionWithCorrespondence
                {
                    QuestionText = "Pair them",
                    AnswerGroups = new List<AnswerGroup>
                    {
                        new AnswerGroup { GroupTitle = "Parts", AnswerVariants = new List<string> { "CPU", "Disk" } },
                        new AnswerGroup { GroupTitle = "Jobs", AnswerVariants = new List<string> { "Compute", "Store" } },
                    },
                    Corespondences = new List<StringCorrespondence>
                    {
                        new StringCorrespondence { CorrespondenceColor = Color.cyan, CorrespondenceAnswers = new List<string> { "CPU", "Compute" } },
                        new StringCorrespondence { CorrespondenceColor = Color.yellow, CorrespondenceAnswers = new List<string> { "Disk", "Store" } },
                    },
                },
            });
            // Multiple clicks are enabled on the group prefab, so a second press in the other
            // group completes a pair instead of replacing the first choice.
            _minigame.Game.Set("_chainsContainer", Child(main, "Chains").transform).Set("_answerGroupContainer", Child(main, "Groups").transform)
                .Set("_answerGroupPrefab", GroupPrefab().Set("_canClickMultyAnswers", true)).Set("_chainDrawerPrefab", LinePrefab())
                .Set("_checkAnswerButton", Button(main, "Check"));
        }

        /// <summary>
        /// Looks up by path under the loaded clone, so the names must match the children that the
        /// constructor created under the main parent.
        /// </summary>
        private static Transform Groups(ProcessesMinigame game) => game.transform.Find("MainParent/Groups");

        /// <summary>
        /// Takes the first button whose text matches. The answer texts are unique in this question,
        /// so each lookup finds exactly one button.
        /// </summary>
        private static AnswerButton Answer(ProcessesMinigame game, string text) =>
            Groups(game).GetComponentsInChildren<AnswerButton>().First(a => a.AnswerText == text);

        private static Button Check(ProcessesMinigame game) => game.transform.Find("MainParent/Check").GetComponent<Button>();
        /// <summary>
        /// Returns one colour per drawn line, in child order. The length is the number of pairs
        /// drawn so far.
        /// </summary>
        private static Color[] Lines(ProcessesMinigame game) => game.transform.Find("MainParent/Chains").GetComponentsInChildren<UILineRenderer>().Select(l => l.color).ToArray();

        /// <summary>
        /// The order is first item, then its partner. The tests always start with the part and then
        /// press the job.
        /// </summary>
        private static void Pair(ProcessesMinigame game, string first, string second)
        {
            Press(Answer(game, first));
            Press(Answer(game, second));
        }

        [Fact]
        public void EachPartPairedWithItsJobWinsTheGame()
        {
            var scene = Boot();
            var game = _minigame.Load(scene, startCommand: false);
            Pair(game, "CPU", "Compute");
            // One finished pair gives one line. The check button stays disabled until every part
            // has a partner.
            Assert.Single(Lines(game));
            Assert.False(Check(game).interactable);
            Pair(game, "Disk", "Store");
            Assert.True(Check(game).interactable);

            Click(Check(game));
            Host.Run(1);
            // Both lines turn the right outline colour one second after the check.
            Assert.Equal(new[] { Color.green, Color.green }, Lines(game));
            Wins(game);
        }

        [Fact]
        public void MixedPairsFailThenHintTheirColoursAndTheLastAttemptReplaysThePairs()
        {
            var scene = Boot();
            var game = _minigame.Load(scene, startCommand: false);
            Pair(game, "CPU", "Store");
            Pair(game, "Disk", "Compute");
            Click(Check(game));
            Host.Run(1);
            // The mixed pairs give two lines in the wrong colour. The marks show that the block
            // has started and has recorded an error.
            Assert.Equal(new[] { Color.red, Color.red }, Lines(game));
            Host.Run(2.5f);
            Assert.Equal(new[] { "StartMgBlock", "ErrorInMgBlock" }, Mark.Marks);

            Host.Run(1.5f);
            // After another 1.5 s the groups are rebuilt for a second attempt: two group children,
            // with no lines kept from the first try.
            Assert.Equal(2, Groups(game).childCount);
            Press(Answer(game, "CPU"));
            // Pressing an answer now tints it with its correspondence colour. CPU belongs to the
            // cyan pair, so the hint shows which job it needs.
            Assert.Equal(Color.cyan, Answer(game, "CPU").GetComponent<Image>().color);
            Press(Answer(game, "Store"));
            Pair(game, "Disk", "Compute");
            Click(Check(game));
            // The second wrong attempt ends in failure. The lines then come back, which shows the
            // correct pairs being replayed before the block completes.
            Assert.True(Host.RunUntil(() => Mark.Marks.Contains("FailMgBlock"), 5));
            Assert.True(Host.RunUntil(() => Lines(game).Length > 0, 5));
            Assert.True(Host.RunUntil(() => Mark.Marks.Contains("CompleteMgBlock"), 10));
        }
    }
}
