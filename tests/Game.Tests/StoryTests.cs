/*
 * Tests the story flow that runs on flowchart blocks: the trainer choice, loading and unloading
 * scenes and minigames, location states with cross-fades, animations in the current scene, comics
 * playback, the end of the game, running a chosen block and restarting the level. Each test boots
 * a main scene, often adding blocks in set-up that chain commands and marker commands. It sends a
 * message to start a block and steps the host clock until a mark appears or a time limit passes.
 * Assertions then check the canvases, the flowchart variables, which blocks are still running and
 * the object lifetimes.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using Fungus;
using PrivaVex;
using PrivaVex.Commands;
using PrivaVex.Data;
using PrivaVex.Gameplay;
using PrivaVex.Managers;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Example.MainScene;

namespace Game.Tests
{
    public class StoryTests : GameTest
    {
        /// <summary>
        /// A second copy of the museum prefab under a new name, so that a second scene can be told
        /// apart from the first by its clone name.
        /// </summary>
        private static SceneData Hall()
        {
            var prefab = BuildMuseum();
            prefab.name = "Hall";
            return SceneWith("Hall", prefab);
        }

        /// <summary>
        /// Reads a flowchart variable, such as the active scene, minigame or selected class.
        /// </summary>
        private static object Variable(MainScene scene, string key) => scene.Flowchart.GetVariable(key).Value;

        [Fact]
        public void TrainerButtonsSetTheClassSendLoadGameAndLockAllThree()
        {
            var buttons = new Button[3];
            var scene = Boot(setUp: s =>
            {
                Play(s, "LoadGame", Marker(s, "game loaded"));
                var t = s.AdditionalWindows.transform;
                buttons = new[] { "Junior", "Middle", "Senior" }.Select(n => Button(t, n)).ToArray();
                Child(t, "Starter").AddComponent<SceneStarter>()
                    .Set("_juniorButton", buttons[0]).Set("_juniorName", TrainerNames.testJunior)
                    .Set("_middleButton", buttons[1]).Set("_middleName", TrainerNames.middle)
                    .Set("_seniorButton", buttons[2]).Set("_seniorName", TrainerNames.senior);
            });
            // Clears the marks so that only the LoadGame sent by the button click is counted.
            Mark.Marks.Clear();

            Click(buttons[1]);
            // Two frames pass before the class is set and LoadGame is sent. All three buttons are
            // then locked, so a second choice is not possible.
            Host.Step(2);
            Assert.Equal("middle", Variable(scene, "SelectedClass"));
            Assert.Equal(new[] { "game loaded" }, Mark.Marks);
            Assert.All(buttons, b => Assert.False(b.interactable));
        }

        [Fact]
        public void LoadSceneShowsTheCanvasSpawnsTheSceneAndGoesOnWhenItIsLoaded()
        {
            var scene = Boot(setUp: s => Play(s, "Go", LoadScene(s, s.Museum), Marker(s, "loaded")));
            Send(scene, "Go");
            // Loading takes time. The block is still waiting right after the send and goes on
            // within 5 s.
            Assert.Empty(Mark.Marks);
            Assert.True(Host.RunUntil(() => Mark.Marks.Count > 0, 5));

            var museum = scene.SceneCanvas.CurrentScene;
            Assert.Equal("Museum(Clone)", museum.name);
            // The clone is parented under the canvas's Parent child. It is recorded both on the
            // canvas and as the active scene.
            Assert.Same(scene.SceneCanvas.transform.Find("Parent"), museum.transform.parent);
            Assert.Same(museum, scene.Canvases.CurrentActiveClScene);
            Assert.Equal(scene.Museum, Variable(scene, "ActiveScene"));
            Assert.True(scene.SceneCanvas.enabled);
        }

        [Fact]
        public void ASecondSceneReplacesTheFirstAtTheMiddleOfTheLoadingScreen()
        {
            var hall = Hall();
            var scene = Boot(setUp: s => Play(s, "Go", LoadScene(s, s.Museum), Marker(s, "museum"), LoadScene(s, hall), Marker(s, "hall")));
            Send(scene, "Go");
            Host.RunUntil(() => Mark.Marks.Contains("museum"));
            var museum = scene.SceneCanvas.CurrentScene;
            float start = Time.time;

            Host.Run(1.2f);
            // At 1.2 s the loading screen is fully opaque, while the museum is still alive and the
            // hall has not been loaded yet.
            Assert.Equal(1, scene.LoadingScreen.GetComponent<CanvasGroup>().alpha);
            Assert.True(museum != null);
            Assert.DoesNotContain("hall", Mark.Marks);

            Assert.True(Host.RunUntil(() => Mark.Marks.Contains("hall"), 5));
            // The hall finishes more than 1.37 s after the museum loaded. By then the museum has
            // been destroyed, so the swap happens behind the opaque loading screen.
            Assert.True(Time.time - start > 1.37f);
            Assert.True(museum == null);
            Assert.Equal("Hall(Clone)", scene.SceneCanvas.CurrentScene.name);
            Assert.Equal(hall, Variable(scene, "ActiveScene"));
        }

        [Fact]
        public void LoadingASceneHidesAndDestroysTheOpenMinigame()
        {
            var minigame = new MinigamePrefab<MinigameCl, MinigameData>();
            var scene = Boot(setUp: s => Play(s, "Go", LoadScene(s, s.Museum), Marker(s, "loaded")));
            var game = minigame.Load(scene);
            Send(scene, "Go");
            Assert.True(Host.RunUntil(() => Mark.Marks.Contains("loaded"), 5));
            Host.Run(1.5f);
            // Loading a scene destroys the open minigame and clears it from the canvases and the
            // variable. The block waiting on it never reaches its end mark.
            Assert.True(game == null);
            Assert.Null(scene.Canvases.CurrentActiveMinigame);
            Assert.Null(Variable(scene, "ActiveMinigame"));
            Assert.DoesNotContain("Play ended", Mark.Marks);
        }

        [Fact]
        public void LoadCommandsWithoutDataGoStraightOn()
        {
            var scene = Boot(setUp: s => Play(s, "Go", LoadScene(s, null), LoadMinigame(s, null), Marker(s, "done")));
            Send(scene, "Go");
            // With null data, both load commands go on at once, so the mark is already there
            // without stepping the host.
            Assert.Equal(new[] { "done" }, Mark.Marks);
            Assert.Null(scene.SceneCanvas.CurrentScene);
        }

        [Fact]
        public void MinigameIsLoadedStartedAndWaitedForUntilItIsCompleted()
        {
            var minigame = new MinigamePrefab<MinigameCl, MinigameData>();
            minigame.Data.Set("showWinLoseScreen", false);
            var scene = Boot();
            var game = minigame.Load(scene);

            Assert.Same(minigame.Data, game._data);
            Assert.Equal(minigame.Data, Variable(scene, "ActiveMinigame"));
            Assert.True(game.gameStarted);
            Host.Run(2);
            // The block that loaded the minigame keeps waiting while it runs.
            Assert.DoesNotContain("Play ended", Mark.Marks);

            scene.Core.cheatMenuOpened = true;
            Input.PressKey(KeyCode.Tab);
            // With the cheat flag set, Tab completes the minigame, and the waiting block then
            // reaches its end mark.
            Assert.True(Host.RunUntil(() => Mark.Marks.Contains("Play ended"), 3));
            Assert.True(game.gameCompleted);
        }

        [Fact]
        public void WaitingForAMinigameStopsTheBlockWhenAnotherMinigameTakesItsPlace()
        {
            var first = new MinigamePrefab<MinigameCl, MinigameData>("First");
            var second = new MinigamePrefab<MinigameCl, MinigameData>("Second");
            var scene = Boot(setUp: s => Play(s, "Swap", LoadMinigame(s, second.Data), Marker(s, "swapped")));
            first.Load(scene);
            var play = scene.Flowchart.FindBlock("Play");

            Send(scene, "Swap");
            Assert.True(Host.RunUntil(() => Mark.Marks.Contains("swapped"), 5));
            Host.Step(2);
            Assert.Equal("Second(Clone)", scene.MinigameCanvas.CurrentMinigame.name);
            // Loading a second minigame replaces the first. The block that was waiting on the
            // first stops instead of finishing.
            Assert.False(play.IsExecuting());
            Assert.DoesNotContain("Play ended", Mark.Marks);
        }

        [Fact]
        public void UnloadCommandsRemoveTheSceneAndTheMinigameAndGoOn()
        {
            var minigame = new MinigamePrefab<MinigameCl, MinigameData>();
            var scene = Boot(setUp: s =>
            {
                Play(s, "Scene", LoadScene(s, s.Museum), s.Command<UnloadSceneCommand>(), Marker(s, "scene unloaded"));
                Play(s, "Minigame", LoadMinigame(s, minigame.Data), s.Command<UnloadMinigameCommand>(), Marker(s, "minigame unloaded"));
            });

            Send(scene, "Scene");
            Assert.True(Host.RunUntil(() => Mark.Marks.Contains("scene unloaded"), 6));
            Assert.Null(scene.Canvases.CurrentActiveClScene);
            Assert.True(scene.SceneCanvas.CurrentScene == null);
            Assert.Null(Variable(scene, "ActiveScene"));

            Send(scene, "Minigame");
            Assert.True(Host.RunUntil(() => Mark.Marks.Contains("minigame unloaded"), 6));
            Assert.Null(scene.Canvases.CurrentActiveMinigame);
            Assert.True(scene.MinigameCanvas.CurrentMinigame == null);
            Assert.Null(Variable(scene, "ActiveMinigame"));
            // Unloading the minigame also disables its canvas. The scene unload clears the scene
            // and its variable.
            Assert.False(scene.MinigameCanvas.enabled);
        }

        /// <summary>
        /// Always targets a Museum state. The id picks which state of the loaded scene to show.
        /// </summary>
        private static GoToNextLocationState GoTo(MainScene scene, int state) =>
            scene.Command<GoToNextLocationState>().Set("_sceneState", new SceneStateData { SceneType = SceneStateId.Museum, StateId = state });

        [Fact]
        public void LocationStateFadesInAfterTheOldOneFadesOut()
        {
            var scene = Boot(setUp: s =>
            {
                // A short 0.2 s cross-fade keeps the timing checks below quick.
                s.Museum.ObjectPrefab.GetComponent<SceneCL>().Set("_clossFadeAnimationTime", 0.2f);
                Play(s, "Go", LoadScene(s, s.Museum), Marker(s, "loaded"), GoTo(s, 1), Marker(s, "moved"));
            });
            Send(scene, "Go");
            Host.RunUntil(() => Mark.Marks.Contains("moved"));
            var states = scene.SceneCanvas.CurrentScene.GetComponentsInChildren<CanvasGroup>();

            Host.Step(4);
            // Four frames after the move, the old state is mid-fade and the new one is still at 0.
            Assert.InRange(states[0].alpha, 0.01f, 0.99f);
            Assert.Equal(0, states[1].alpha);
            Host.Run(0.2f);
            Assert.Equal(0, states[0].alpha);
            // After 0.2 s the old state reaches 0 and the new one has started to fade in, so the
            // two fades run one after the other.
            Assert.InRange(states[1].alpha, 0.01f, 0.99f);
            Host.Run(0.2f);
            Assert.Equal(1, states[1].alpha);
        }

        [Fact]
        public void UnknownLocationStateLogsAnErrorAndKeepsTheCurrentOne()
        {
            // A move with no scene loaded goes on to the next mark without logging an error. State
            // 7 does not exist in the museum.
            var scene = Boot(setUp: s => Play(s, "Go", GoTo(s, 1), Marker(s, "no scene"), LoadScene(s, s.Museum), GoTo(s, 7), Marker(s, "unknown")));
            Send(scene, "Go");
            Assert.Contains("no scene", Mark.Marks);
            Host.RunUntil(() => Mark.Marks.Contains("unknown"));
            Host.Run(0.5f);

            Assert.Equal(new[] { "There is no scene state Museum Id:7" }, Errors());
            // The unknown id logs one error, and the current state stays visible at alpha 1 with
            // the other at 0.
            Assert.Equal(new[] { 1f, 0f }, scene.SceneCanvas.CurrentScene.GetComponentsInChildren<CanvasGroup>().Select(g => g.alpha));
        }

        [Fact]
        public void ToggleAnimationPlaysItInTheCurrentSceneAndGoesOn()
        {
            var scene = Boot(setUp: s => Play(s, "Go", LoadScene(s, s.Museum),
                s.Command<ToggleAnimationInCurrentScene>().Set("animationName", "MuseumLightsOn"), Marker(s, "toggled")));
            Send(scene, "Go");
            Assert.True(Host.RunUntil(() => Mark.Marks.Contains("toggled"), 5));
            // The named clip plays on the current scene's Animation, and the block goes on within
            // 5 s.
            Assert.True(scene.SceneCanvas.CurrentScene.GetComponent<Animation>().IsPlaying("MuseumLightsOn"));
        }

        private static SceneData Comics(out SkeletonGraphic sceneGraphic)
        {
            // Animation names are built for scenes 1 to 4: one name for each scene and one for
            // each bubble. Each is 0.5 s long.
            var names = Enumerable.Range(1, 4).SelectMany(i => new[] { $"1_4comics_start_scene_{i}", $"1_4bubble_{i}scene" });
            var skeleton = Asset<SkeletonDataAsset>("Comics").Set("animations", names.Select(n => new AnimationInfo(n, 0.5f)).ToList());
            var prefab = Host.MakePrefab(new GameObject("Comics", typeof(RectTransform)));
            var graphics = new[] { "Scene", "Bubble" }.Select(n => Child(prefab.transform, n, typeof(SkeletonGraphic)).GetComponent<SkeletonGraphic>()).ToArray();
            foreach (var graphic in graphics) graphic.skeletonDataAsset = skeleton;
            prefab.AddComponent<SceneCL>().Set("target", (RectTransform)prefab.transform).Set("animationSpeed", 10f);
            prefab.AddComponent<ComicsScene>().Set("classId", 0).Set("bg", Child(prefab.transform, "Bg", typeof(Image)).GetComponent<Image>())
                .Set("comicsSceneAnimation", graphics[0]).Set("comicsBubbleAnimation", graphics[1]);
            // The scene graphic is also returned through the out parameter. The tests here discard
            // it and read the frame through Frame.
            sceneGraphic = graphics[0];
            return SceneWith("Comics", prefab);
        }

        /// <summary>
        /// Reads the animation on track 0 of the comics scene graphic, which is the frame showing
        /// now.
        /// </summary>
        private static string Frame(MainScene scene) =>
            scene.SceneCanvas.CurrentScene.GetComponent<ComicsScene>().Get<SkeletonGraphic>("comicsSceneAnimation").AnimationState.GetCurrent(0).Animation.Name;

        [Fact]
        public void ComicsPlaysItsFramesWithTheSettingsHiddenAndTheBlockWaitsForItsEnd()
        {
            var comics = Comics(out _);
            var scene = Boot(setUp: s => Play(s, "Go", LoadScene(s, comics), s.Command<WaitForComicsEndCommand>(), Marker(s, "comics over")));
            Send(scene, "Go");
            Host.RunUntil(() => scene.SceneCanvas.CurrentScene != null);
            var frames = new List<string>();
            Assert.True(Host.RunUntil(() =>
            {
                // A frame is recorded only when it differs from the last one, so frames holds each
                // distinct frame once, in order.
                if (scene.SceneCanvas.CurrentScene != null && (frames.Count == 0 || frames.Last() != Frame(scene))) frames.Add(Frame(scene));
                // The check starts after the first second, so the settings are asserted hidden
                // only once the comics are well under way.
                if (scene.GameManager.activeComics && Time.time > 1) Assert.False(scene.Settings.enabled);
                return Mark.Marks.Contains("comics over");
            }, 5));

            Assert.Equal(Enumerable.Range(1, 4).Select(i => $"1_4comics_start_scene_{i}"), frames);
            Assert.False(scene.GameManager.activeComics);
            Host.Run(0.5f);
            // The settings come back 0.5 s after the comics end.
            Assert.True(scene.Settings.enabled);
        }

        [Fact]
        public void ComicsRunsThreeTimesFasterWhileTheButtonIsHeld()
        {
            var comics = Comics(out _);
            var scene = Boot(setUp: s => Play(s, "Go", LoadScene(s, comics), s.Command<WaitForComicsEndCommand>(), Marker(s, "comics over")));
            Send(scene, "Go");
            Host.RunUntil(() => scene.SceneCanvas.CurrentScene != null);
            float start = Time.time;
            Input.SetMouse(Vector3.zero, true);
            Assert.True(Host.RunUntil(() => Mark.Marks.Contains("comics over"), 5));
            // While the mouse is held down, the whole comic ends between 0.5 s and 1 s after the
            // scene appeared.
            Assert.InRange(Time.time - start, 0.5f, 1f);
        }

        [Fact]
        public void WaitingForComicsStopsTheBlockWhenTheSceneChanges()
        {
            var comics = Comics(out _);
            var scene = Boot(setUp: s =>
            {
                Play(s, "Go", LoadScene(s, comics), s.Command<WaitForComicsEndCommand>(), Marker(s, "comics over"));
                Play(s, "Leave", LoadScene(s, s.Museum));
            });
            Send(scene, "Go");
            Host.RunUntil(() => scene.Flowchart.FindBlock("Go").ActiveCommand is WaitForComicsEndCommand);
            Send(scene, "Leave");
            // Loading another scene stops the Go block while it waits for the comics. It never
            // reaches its mark, and the comics state and settings are restored.
            Assert.True(Host.RunUntil(() => !scene.Flowchart.FindBlock("Go").IsExecuting(), 5));
            Host.Run(3);
            Assert.DoesNotContain("comics over", Mark.Marks);
            Assert.False(scene.GameManager.activeComics);
            Assert.True(scene.Settings.enabled);
        }

        [Fact]
        public void EndGameSendsTheEndOfTheTrainerAndSkipOnlyForTheClassSelector()
        {
            var expected = new Dictionary<TrainerNames, string[]>
            {
                [TrainerNames.junior] = new[] { "End1" }, [TrainerNames.middle] = new[] { "End2" },
                [TrainerNames.senior] = new[] { "End3" }, [TrainerNames.testJunior] = new string[0],
                [TrainerNames.classSelector] = new[] { "SkipEveryWait" },
            };
            foreach (var pair in expected)
            {
                // The host and marks are reset on each pass, so each trainer boots a fresh scene
                // and only its own messages are counted.
                Host.Reset();
                Mark.Marks.Clear();
                var scene = Boot(pair.Key, s =>
                {
                    foreach (var message in new[] { "End1", "End2", "End3", "SkipEveryWait" }) Play(s, message, Marker(s, message));
                });
                // The end messages are marked even though all blocks are stopped straight after
                // EndGame. The test junior trainer sends none.
                scene.GameManager.EndGame();
                scene.GameManager.StopAllBlocks();
                Host.Step();
                Assert.Equal(pair.Value, Mark.Marks);
            }
        }

        [Fact]
        public void LoadSpecificBlockStopsTheOthersAndCallsBackWhenItsBlockEnds()
        {
            var scene = Boot(setUp: s =>
            {
                Play(s, "Other", s.Command<Say>().Set("storyText", "Waiting"), Marker(s, "other went on"));
                s.AddBlock("Target", null, Marker(s, "target"));
            });
            Send(scene, "Other");
            var called = 0;

            scene.GameManager.LoadSpecificBlock("Target", true, () => called++);
            Assert.Equal(new[] { "target" }, Mark.Marks);
            // The callback runs once and the target block runs straight away. The other block is
            // stopped.
            Assert.Equal(1, called);
            Assert.False(scene.Flowchart.FindBlock("Other").IsExecuting());
            ClickScreen();
            // Two screen clicks would move the stopped Say on, but the block's later mark never
            // appears.
            ClickScreen();
            Assert.DoesNotContain("other went on", Mark.Marks);
        }

        [Fact]
        public void RestartRerunsTheBlockThatLoadedTheMinigameOnlyWhenOneWasLoaded()
        {
            var minigame = new MinigamePrefab<MinigameCl, MinigameData>();
            var scene = Boot();
            var restarted = 0;
            scene.GameManager.RestartCurrentLevel(() => restarted++);
            // With no minigame loaded, the callback is not called.
            Assert.Equal(0, restarted);

            var first = minigame.Load(scene);
            scene.GameManager.RestartCurrentLevel(() => restarted++);
            Assert.Equal(1, restarted);
            Assert.True(Host.RunUntil(() => first == null && scene.MinigameCanvas.CurrentMinigame != null, 5));
            // Once a minigame is loaded, restart calls back once, swaps in a new instance and
            // reruns the Play block.
            Assert.True(scene.Flowchart.FindBlock("Play").IsExecuting());
        }
    }
}
