/*
 * Tests the base minigame frame on a plain MinigameCl. It covers tutorial steps in the help
 * canvas, the rules panel and its raycast blocker, stage hints from the helper button, errors with
 * stars and attempts, and the time limit. Each test may change the shared prefab data before Boot,
 * then loads the minigame. It drives the game by clicking named buttons and advancing Host time.
 * Results are read from scene objects and from the labels that Mark commands record. The static
 * helpers find buttons by object name in the minigame or the main scene.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using Fungus;
using PrivaVex.Commands;
using PrivaVex.Data;
using PrivaVex.Gameplay;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The frame every minigame stands on, on MinigameCl itself.</summary>
    public class FrameTests : GameTest
    {
        private readonly MinigamePrefab<MinigameCl, MinigameData> _minigame;

        /// <summary>
        /// A new prefab per test keeps data changes, such as the added tutorial stage or time
        /// limit, within the test that makes them.
        /// </summary>
        public FrameTests() => _minigame = new MinigamePrefab<MinigameCl, MinigameData>();

        private static Button Part(MinigameCl game, string name) => MinigamePrefab<MinigameCl, MinigameData>.Part(game, name);

        private static Button Help(MainScene scene, string name) => scene.Objects[name].GetComponent<Button>();

        private static string HelpText(MainScene scene) => scene.HelpCanvas.Get<SuperTextMesh>("helpText").text;

        private static Animation Rules(MinigameCl game) => game.transform.Find("Rules").GetComponent<Animation>();

        [Fact]
        public void StartBlockThenTutorialStepsByTheBlockerEndingWithTheRulesOpenAndTheSkipButtonEndsItEarly()
        {
            // One tutorial stage with two steps; the second hides the skip button, which the test
            // checks once that step is shown.
            _minigame.Data._minigameTutorialStagesList.Add(new MinigameTutorialStages(new List<MinigameTutorial>
            {
                new MinigameTutorial { ruleText = "Step 1", sendMinigameMessage = "" },
                new MinigameTutorial { ruleText = "Step 2", sendMinigameMessage = "", hideSkipButton = true },
            }));
            var scene = Boot();
            var game = _minigame.Load(scene);
            // Loading with the start command runs StartMgBlock, and its Mark label is the only one
            // recorded at this point.
            Assert.Equal(new[] { "StartMgBlock" }, Mark.Marks);
            Assert.True(game.gameStarted);
            Assert.True(scene.Objects["HelpDialog"].GetComponent<Animation>().IsPlaying("HelperAppear"));

            // After 1.1 s of game time the first step's text is shown, together with the skip
            // button.
            Host.Run(1.1f);
            Assert.Equal("Step 1", HelpText(scene));
            Assert.True(scene.Objects["SkipTutorial"].activeSelf);
            Host.Run(0.5f);
            // After waiting 0.5 s, a blocker click moves to the next step, and two frames later
            // Step 2 is displayed.
            Click(Help(scene, "Blocker"));
            Host.Step(2);
            Assert.Equal("Step 2", HelpText(scene));
            Assert.False(scene.Objects["SkipTutorial"].activeSelf);
            Host.Run(0.5f);
            Click(Help(scene, "Blocker"));
            // A blocker click on the last step ends the tutorial; within 2 s the rules panel opens
            // and the blocker is hidden.
            Assert.True(Host.RunUntil(() => Rules(game).IsPlaying("RulesPanelOpen"), 2));
            Assert.False(scene.Objects["Blocker"].activeSelf);

            // The frame's tutorial button restarts the tutorial at Step 1, and the skip button
            // then ends it at once, hiding both the blocker and the skip button.
            Click(Part(game, "ShowTutorialButton"));
            Host.Step(2);
            Assert.Equal("Step 1", HelpText(scene));
            Click(Help(scene, "SkipTutorial"));
            Assert.False(scene.Objects["Blocker"].activeSelf);
            Assert.False(scene.Objects["SkipTutorial"].activeSelf);
        }

        [Fact]
        public void RulesPanelBlocksClicksAndClosingItBeforeTheStartStartsTheGame()
        {
            var scene = Boot();
            // A Say command placed first in StartMgBlock holds the block on dialog, so the game
            // has not started when the rules panel is used.
            var say = _minigame.Block("StartMgBlock").gameObject.AddComponent<Say>().Set("storyText", "Welcome");
            _minigame.Block("StartMgBlock").CommandList.Insert(0, say);
            // The minigame is opened through a block run by message instead of Load, and
            // WaitForMinigameEndCommand keeps that block waiting.
            scene.AddBlock("Open", "Open", scene.Command<LoadMinigameCommand>().Set("data", _minigame.Data), scene.Command<WaitForMinigameEndCommand>());
            Send(scene, "Open");
            Host.Run(1);
            var game = scene.MinigameCanvas.CurrentMinigame;
            var blocker = game.transform.Find("RaycastBlocker").GetComponent<Image>();
            Assert.False(game.gameStarted);

            Click(Part(game, "Panel"));
            Assert.True(Rules(game).IsPlaying("RulesPanelOpen"));
            Assert.True(blocker.enabled);
            // Color32 alpha 1 of 255 makes the blocker almost invisible while it is enabled over
            // the open panel.
            Assert.Equal(new Color32(0, 0, 0, 1), (Color32)blocker.color);
            Click(Part(game, "CloseButton"));
            Assert.True(Rules(game).IsPlaying("RulesPanelClose"));
            Assert.False(blocker.enabled);
            // Closing the panel while the start dialog is still pending starts the game.
            Assert.True(game.gameStarted);

            Click(Part(game, "ShowTutorialButton"));
            // Showing the tutorial when the data has no tutorial stages logs no error.
            Assert.Empty(Errors());
        }

        [Fact]
        public void HelperButtonShowsTheStageHintsInTurnAndABlockerClickEndsEach()
        {
            var scene = Boot();
            var game = _minigame.Load(scene);
            var hints = new List<string>();
            for (int i = 0; i < 3; i++)
            {
                Click(Help(scene, "HelperButton"));
                Assert.False(Part(game, "Panel").interactable);
                hints.Add(HelpText(scene));
                Click(Help(scene, "Blocker"));
                Assert.True(Part(game, "Panel").interactable);
            }

            // Three clicks cycle through the two hints and wrap back to the first, and Panel is
            // not interactable while a hint is shown.
            Assert.Equal(new[] { "Hint 1", "Hint 2", "Hint 1" }, hints);
        }

        [Fact]
        public void AnErrorCostsStarPointsAndRunsTheErrorBlockAndAtTheLastAttemptTheGameFailsAndEnds()
        {
            var scene = Boot();
            var game = _minigame.Load(scene);
            var slider = game.GetComponentInChildren<Slider>();
            // Marks from loading are cleared so that only labels from the error path are compared.
            Mark.Marks.Clear();

            Click(Part(game, "losePointButton"));
            Host.Step();
            Assert.Equal("Error", scene.Effects.PlayedClips.Last().name);
            Assert.True(game.transform.Find("MinigameBackground").GetComponent<Animation>().IsPlaying("BackgroundErrorAnim"));
            Assert.Equal(new[] { "ErrorInMgBlock" }, Mark.Marks);
            Host.Run(3);
            Assert.Equal(2, slider.value);

            // With the attempts threshold at 0, the next error is the last attempt: it runs the
            // error, fail and complete blocks, hides the help canvas and shows the result window
            // with a score of +1.
            game._data.Set("_attemptsToShowRightAnswersAndEndMG", 0);
            Click(Part(game, "losePointButton"));
            Host.Run(0.6f);
            Assert.Equal(new[] { "ErrorInMgBlock", "FailMgBlock", "CompleteMgBlock" }, Mark.Marks);
            Assert.False(game.gameStarted);
            Assert.False(scene.HelpCanvas.enabled);
            Assert.True(game.transform.Find("WinLoseWindow").GetComponent<Animation>().IsPlaying("WinLoseScreenAppear"));
            Assert.Equal("+1", game.transform.Find("WinLoseWindow/Score").GetComponent<TMPro.TMP_Text>().text);
        }

        [Fact]
        public void ATimedGameEndsWhenItsTimeIsUpAndTabDoesNothingWithoutTheCheatMenu()
        {
            _minigame.Data.Set("_timeDependentGame", true).Set("_timeLimit", 2f);
            var scene = Boot();
            var game = _minigame.Load(scene);
            float start = Time.time;
            // Tab is pressed with no cheat menu, and 1.5 s later the game is still running.
            Input.PressKey(KeyCode.Tab);
            Host.Run(1.5f);
            Assert.True(game.gameStarted);

            Assert.True(Host.RunUntil(() => Mark.Marks.Contains("CompleteMgBlock"), 2));
            // Completion comes between 1.5 s and 2 s after load, within the 2 s time limit.
            Assert.InRange(Time.time - start, 1.5f, 2f);
        }

        [Fact]
        public void StarsGoAtMostOnePerLossAlsoInAHiddenPanelAndNeverBelowOne()
        {
            // Each loss is set to cost 2 points, yet the assertion below expects the star score to
            // fall by one at most per loss.
            _minigame.Data.Set("_errorPointsLose", 2f).Set("_attemptsToShowRightAnswersAndEndMG", 9);
            var scene = Boot();
            var game = _minigame.Load(scene);
            var stars = game.GetComponentInChildren<StarsController>();
            var slider = game.GetComponentInChildren<Slider>();
            var panel = Example.MainScene.Child(game.transform, "Panel");
            // Stars are moved under Panel and Panel is deactivated, so the first loss happens
            // while the stars are inactive.
            stars.transform.SetParent(panel.transform);
            panel.SetActive(false);
            Click(Part(game, "losePointButton"));
            var seen = new List<(int, float)> { (stars.GetScore(), slider.value) };
            panel.SetActive(true);
            for (int i = 0; i < 2; i++)
            {
                Click(Part(game, "losePointButton"));
                Host.Run(3);
                seen.Add((stars.GetScore(), slider.value));
            }

            // Scores read 2, 1, 1 and the slider reads 1, 0, 0: a 2-point loss removes a single
            // star, and the score stays at 1.
            Assert.Equal(new[] { (2, 1f), (1, 0f), (1, 0f) }, seen);
            Assert.Empty(Errors());
        }
    }
}
