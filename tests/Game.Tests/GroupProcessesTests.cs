/*
 * Tests the group-process chaining minigame. The constructor places three answer groups, G1 to G3,
 * each holding A and B answers named with the group number. It adds create and delete chain
 * controls only for G3's answers. It sets one question whose two correspondences list A1 to A3 in
 * cyan and B1 to B3 in yellow. Tests press answers in order and create a chain from the last
 * answer's control. They then check line colours, the check button and the Mark labels. The
 * helpers rely on the paths MainParent/G{n}/{answer} and MainParent/Control{answer}.
 */
using System.Collections.Generic;
using System.Linq;
using PrivaVex.Minigames.elbetia.GroupProcessesMinigame;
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
    /// <summary>Three groups placed in the scene, answers A1-A3 and B1-B3; a chain takes one of each group.</summary>
    public class GroupProcessesTests : GameTest
    {
        private readonly MinigamePrefab<GroupProcessesMinigame, GroupProcessesData> _minigame;

        public GroupProcessesTests()
        {
            _minigame = new MinigamePrefab<GroupProcessesMinigame, GroupProcessesData>("Groups");
            var main = _minigame.Main;
            var groups = Enumerable.Range(1, 3).Select(g =>
            {
                var group = Child(main, $"G{g}");
                // Columns are x = -400, 0 and 400 for groups 1 to 3, and rows are y = 100 for A
                // and -100 for B; names join the letter and group number, such as B2.
                var answers = new[] { "A", "B" }.Select((a, i) => Quiz.Answer(group.transform, a + g, new Vector2(-400 + 400 * (g - 1), 100 - 200 * i))).ToList();
                return group.AddComponent<AnswerGroupHolder>().Set("_onSceneButtons", answers);
            }).ToList();
            // Only G3's buttons get controls, so a chain needs Create on A3 or B3 to be finished.
            var controls = groups[2].GetComponentsInChildren<AnswerButton>().Select(answer =>
            {
                var control = Child(main, "Control" + answer.name);
                return control.AddComponent<ChainControlButtons>().Set("_answerButton", answer)
                    .Set("_createButton", Button(control.transform, "Create")).Set("_deleteButton", Button(control.transform, "Delete"));
            }).ToList();
            _minigame.Data.Set("RightColor", Color.green).Set("WrongColor", Color.red).Set("Questions", new List<QuestionWithCorrespondence>
            {
                new QuestionWithCorrespondence
                {
                    // Each correspondence takes one letter across all three groups, so the right
                    // chains are A1-A2-A3 and B1-B2-B3.
                    Corespondences = new[] { "A", "B" }.Select(a => new StringCorrespondence
                    {
                        CorrespondenceColor = a == "A" ? Color.cyan : Color.yellow, CorrespondenceAnswers = Enumerable.Range(1, 3).Select(g => a + g).ToList(),
                    }).ToList(),
                },
            });
            _minigame.Game.Set("_onSceneAnswerGroups", groups).Set("_chainControls", controls)
                .Set("_chainsContainer", Child(main, "Chains").transform).Set("_answerGroupContainer", Child(main, "Containers").transform)
                .Set("_chainDrawerPrefab", LinePrefab()).Set("_checkAnswerButton", Button(main, "Check"));
        }

        /// <summary>
        /// text[1] is the group digit, so an answer's name alone picks its group.
        /// </summary>
        private static AnswerButton Answer(GroupProcessesMinigame game, string text) =>
            game.transform.Find($"MainParent/G{text[1]}/{text}").GetComponent<AnswerButton>();

        private static Button Control(GroupProcessesMinigame game, string end, string button) =>
            game.transform.Find($"MainParent/Control{end}/{button}").GetComponent<Button>();

        private static Button Check(GroupProcessesMinigame game) => game.transform.Find("MainParent/Check").GetComponent<Button>();
        private static Color[] Lines(GroupProcessesMinigame game) => game.transform.Find("MainParent/Chains").GetComponentsInChildren<UILineRenderer>().Select(l => l.color).ToArray();

        /// <summary>
        /// Presses each answer in turn, checks that the last answer's Create button has appeared,
        /// and clicks it.
        /// </summary>
        private static void Chain(GroupProcessesMinigame game, params string[] answers)
        {
            foreach (var answer in answers) Press(Answer(game, answer));
            Assert.True(Control(game, answers.Last(), "Create").gameObject.activeSelf);
            Click(Control(game, answers.Last(), "Create"));
        }

        [Fact]
        public void ChainsOfOneCorrespondenceWinTheGame()
        {
            var scene = Boot();
            var game = _minigame.Load(scene, startCommand: false);
            Host.Run(1);
            Chain(game, "A1", "A2", "A3");
            // A three-answer chain draws two lines, one per link; its middle answer becomes
            // inactive and its end shows a delete control.
            Assert.Equal(2, Lines(game).Length);
            Assert.False(Answer(game, "A2").IsActive);
            Assert.True(Control(game, "A3", "Delete").gameObject.activeSelf);
            Assert.False(Check(game).interactable);
            Chain(game, "B1", "B2", "B3");
            Assert.True(Check(game).interactable);

            Click(Check(game));
            Host.Run(1);
            // Two chains give four lines, and after the check every line takes the right colour.
            Assert.Equal(Enumerable.Repeat(Color.green, 4), Lines(game));
            Wins(game);
        }

        [Fact]
        public void WithoutGroupsInTheSceneTheFirstQuestionBuildsThem()
        {
            // With an empty scene group list and a group prefab set, the groups are built from the
            // question's AnswerGroups.
            _minigame.Game.Set("_onSceneAnswerGroups", new List<AnswerGroupHolder>()).Set("_answerGroupPrefab", GroupPrefab());
            var question = _minigame.Data.Questions[0];
            question.AnswerGroups = Enumerable.Range(1, 3).Select(g => new AnswerGroup { GroupTitle = "G" + g, AnswerVariants = new List<string> { "A" + g, "B" + g } }).ToList();
            _minigame.Data.Questions[0] = question;
            var scene = Boot();
            var game = _minigame.Load(scene, startCommand: false);
            var groups = game.transform.Find("MainParent/Containers").GetComponentsInChildren<AnswerGroupHolder>();
            // Each built group holds two buttons, one per answer variant.
            Assert.Equal(new[] { 2, 2, 2 }, groups.Select(g => g.ButtonsCount));
            Assert.Empty(Errors());
        }

        [Fact]
        public void ADeletedChainFreesItsButtonsAMixedChainFailsHintsFollowAndTheLastAttemptReplaysTheChains()
        {
            var scene = Boot();
            var game = _minigame.Load(scene, startCommand: false);
            Host.Run(1);
            Chain(game, "A1", "A2", "A3");
            // Deleting the chain removes both of its lines and makes the middle answer pressable
            // again.
            Click(Control(game, "A3", "Delete"));
            Host.Step();
            Assert.Empty(Lines(game));
            Assert.True(Answer(game, "A2").IsActive);

            // Both chains mix letters, so after the check all four lines are wrong-coloured and
            // the error block runs.
            Chain(game, "A1", "B2", "A3");
            Chain(game, "B1", "A2", "B3");
            Click(Check(game));
            Host.Run(1);
            Assert.Equal(Enumerable.Repeat(Color.red, 4), Lines(game));
            Assert.True(Host.RunUntil(() => Mark.Marks.Contains("ErrorInMgBlock"), 5));

            Press(Answer(game, "B1"));
            // After the error, a pressed B1 shows the yellow of the B correspondence.
            Assert.Equal(Color.yellow, Answer(game, "B1").GetComponent<Image>().color);
            // The second chain is built by hand here: A2 and B3 are pressed after B1, and then
            // Create on B3's control is clicked.
            Press(Answer(game, "A2"));
            Press(Answer(game, "B3"));
            Click(Control(game, "B3", "Create"));
            // Checking the mixed chains again reaches the fail block; four lines are drawn again
            // for the replayed chains, and then the game completes.
            Chain(game, "A1", "B2", "A3");
            Click(Check(game));
            Assert.True(Host.RunUntil(() => Mark.Marks.Contains("FailMgBlock"), 5));
            Assert.True(Host.RunUntil(() => Lines(game).Length == 4, 8));
            Assert.True(Host.RunUntil(() => Mark.Marks.Contains("CompleteMgBlock"), 10));
        }
    }
}
