/*
 * Tests the shell screens around the minigames: the settings menu and its restart, help and volume
 * controls, the hidden cheat and debug menus, music and sound effects, the win and final screens,
 * star scoring and the screen orientation event. Each test boots a fresh main scene, some with
 * extra blocks or widgets added in the set-up callback. It then drives the scene through clicks,
 * key presses and timed host steps. Results are read from scene objects, audio sources, opened
 * links, flowchart variables and the recorded block marks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Example;
using Fungus;
using PrivaVex;
using PrivaVex.Canvases;
using PrivaVex.Data;
using PrivaVex.Gameplay;
using PrivaVex.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Example.MainScene;

namespace Game.Tests
{
    public class ScreensTests : GameTest
    {
        /// <summary>
        /// Finds a button registered under that name in the booted scene's object table.
        /// </summary>
        private static Button Control(MainScene scene, string name) => scene.Objects[name].GetComponent<Button>();

        [Fact]
        public void SettingsMenuOpensClosesRestartsTheLoadedMinigameOpensHelpAndSetsTheVolume()
        {
            var scene = Boot();
            var menu = scene.Objects["Menu"].GetComponent<Animation>();
            var restart = Control(scene, "RestartButton");
            Click(Control(scene, "SettingsButton"));
            // One click opens the settings and a second closes them. Each click plays the matching
            // clip on the shared Menu animation.
            Assert.True(menu.IsPlaying("SettingsOpen"));
            // Restart is disabled while no minigame is loaded. It becomes interactable only once
            // one is loaded, as checked below.
            Assert.False(restart.interactable);
            Click(Control(scene, "SettingsButton"));
            Assert.True(menu.IsPlaying("SettingsClose"));

            Click(Control(scene, "HelpButton"));
            Click(Control(scene, "HelpDialogButton"));
            // The help and help dialog buttons open two different links, recorded in the order
            // they were clicked.
            Assert.Equal(new[] { "https://lessons.example/help", "https://lessons.example/help/dialog" }, Application.OpenedUrls);
            scene.Objects["VolumeSlider"].GetComponent<Slider>().value = 0.3f;
            // The slider drives the music source's volume directly.
            Assert.Equal(0.3f, scene.Music.volume);

            var first = new MinigamePrefab<MinigameCl, MinigameData>().Load(scene);
            Click(Control(scene, "SettingsButton"));
            Assert.True(restart.interactable);
            Click(restart);
            Assert.True(menu.IsPlaying("SettingsClose"));
            // Restarting destroys the loaded instance and loads a new one. A destroyed Unity
            // object compares equal to null, so first becomes null.
            Assert.True(Host.RunUntil(() => first == null && scene.MinigameCanvas.CurrentMinigame != null, 5));
        }

        [Fact]
        public void TheTenthPressOfTheSecretButtonOpensACheatMenuThatRunsBlocks()
        {
            // The block added in set-up is the only one the cheat menu is expected to list.
            var scene = Boot(setUp: s => s.AddBlock("Extra", null, Marker(s, "extra ran")));
            var secret = Control(scene, "SecretMenuButton");
            // Nine presses leave the menu hidden. The tenth sets the cheat flag and shows the menu
            // after one frame.
            for (int i = 0; i < 9; i++) Click(secret);
            Assert.False(scene.Objects["SecretMenu"].activeSelf);
            Click(secret);
            Host.Step();

            Assert.True(scene.Core.cheatMenuOpened);
            Assert.True(scene.Objects["SecretMenu"].activeSelf);
            var buttons = scene.Objects["SecretMenuButtons"].transform.Cast<Transform>().ToList();
            // One button is made per listed block, labelled with the block's name. Clicking it
            // runs that block at once.
            Assert.Equal(new[] { "Extra" }, buttons.Select(b => b.GetComponentInChildren<TextMeshProUGUI>().text));
            Click(buttons[0].GetComponent<Button>());
            Assert.Equal(new[] { "extra ran" }, Mark.Marks);
        }

        [Fact]
        public void DebugPanelOpensOnTheEleventhPressAndItsButtonRunsABlockStoppingTheOthers()
        {
            var scene = Boot(setUp: s =>
            {
                // Waiting stops on a Say command, so its second mark is reached only if the block
                // goes on.
                Play(s, "Waiting", s.Command<Say>().Set("storyText", "Wait"), Marker(s, "waiting went on"));
                s.AddBlock("Chosen", null, Marker(s, "chosen ran"));
            });
            Send(scene, "Waiting");
            var open = Control(scene, "OpenDebugPanel");
            // Ten presses are not enough. The eleventh opens the panel.
            for (int i = 0; i < 10; i++) Click(open);
            Assert.False(scene.Objects["DebugPanel"].activeSelf);
            Click(open);
            Assert.True(scene.Objects["DebugPanel"].activeSelf);

            var buttons = scene.Objects["DebugButtons"].transform.Cast<Transform>().Select(t => t.GetComponent<StartBlockButton>()).ToList();
            // The expected button order puts Chosen before Waiting.
            Assert.Equal(new[] { "Chosen", "Waiting" }, buttons.Select(b => b.GetComponentInChildren<TMP_Text>().text));
            Click(buttons[0].GetComponent<Button>());
            Assert.Equal(new[] { "chosen ran" }, Mark.Marks);
            // Starting the chosen block stops the one still waiting on its Say, and closes the
            // panel.
            Assert.False(scene.Flowchart.FindBlock("Waiting").IsExecuting());
            Assert.False(scene.Objects["DebugPanel"].activeSelf);
        }

        [Fact]
        public void MusicButtonFadesTheSoundOutAndBackAndSoundEffectsPlayTheirClips()
        {
            Button music = null;
            Image image = null;
            PlaySoundComponent confirm = null;
            var scene = Boot(setUp: s =>
            {
                music = Button(s.Settings.transform, "Music");
                image = music.GetComponent<Image>();
                // The button is wired to fade volumes and to dim its own image to the 0.4 disabled
                // alpha.
                music.gameObject.AddComponent<MusicVolumeButton>().Set("_button", music).Set("_buttonImage", image).Set("_disableAlpha", 0.4f);
                confirm = music.gameObject.AddComponent<PlaySoundComponent>().Set("_clipType", AudioClipType.Confirm);
            });

            Click(music);
            Host.Run(0.4f);
            // After a 0.4 s fade, both music and effects are silent and the button image shows the
            // disabled alpha.
            Assert.Equal(new[] { 0f, 0f, 0.4f }, new[] { scene.Music.volume, scene.Effects.volume, image.color.a });
            Click(music);
            Host.Run(0.4f);
            // A second click fades back to the scene's levels, 0.6 for music and 0.8 for effects,
            // and restores full alpha.
            Assert.Equal(new[] { 0.6f, 0.8f, 1f }, new[] { scene.Music.volume, scene.Effects.volume, image.color.a });

            confirm.PlaySound();
            // The clip type picks the clip by name from the sound library, and the clip plays on
            // the effects source.
            Assert.Equal("Confirm", scene.Effects.PlayedClips.Single().name);
        }

        [Fact]
        public void ASoundWithoutAClipLogsAnErrorAndPlaysNothing()
        {
            // Removing every Steps entry leaves that clip type with no clip registered.
            var scene = Boot(setUp: s => s.Sound.Get<SoundLibrary>("_soundLibrary").AudioData.RemoveAll(a => a.ClipType == AudioClipType.Steps));
            scene.Sound.PlaySound(AudioClipType.Steps);
            // Exactly one error is logged and nothing is played, so a missing clip does not throw.
            Assert.Equal(new[] { "There is no audio clip registered for Steps" }, Errors());
            Assert.Empty(scene.Effects.PlayedClips);
        }

        [Fact]
        public void WinScreenContinueAddsTheStarsToTheScoreAndTheCertificate()
        {
            var minigame = new MinigamePrefab<MinigameCl, MinigameData>();
            var scene = Boot();
            var game = minigame.Load(scene);
            // Tab only acts while the cheat flag is set. It is pressed twice, two frames apart, to
            // reach the win screen.
            scene.Core.cheatMenuOpened = true;
            Input.PressKey(KeyCode.Tab);
            Host.Step(2);
            Input.PressKey(KeyCode.Tab);
            Host.Run(0.6f);
            var winScreen = game.GetComponentInChildren<WinLoseScreen>();
            // The win screen shows the three stars earned.
            Assert.Equal("+3", winScreen.Get<TextMeshProUGUI>("_scoreCountText").text);
            var continueButton = winScreen.Get<Button>("continueButton");
            Click(continueButton);
            // A continue click made straight away adds nothing. The stars are added only by a
            // click after the 0.5 s wait.
            Assert.Equal(0, scene.GameManager.totalStars);

            Host.Run(0.5f);
            Click(continueButton);
            Assert.Equal(3, scene.GameManager.totalStars);
            // Three stars give a score of 1 and the first certificate link, and mark the minigame
            // as completed.
            Assert.Equal(1, scene.Core.GetScore());
            Assert.Equal("https://lessons.example/certificate/1", scene.Web.CertificateUrl);
            Assert.True(game.gameCompleted);
        }

        [Fact]
        public void StarsAddUpToTheScoreTableOfTheTrainerAndTheCertificateThresholds()
        {
            // The senior trainer's thresholds are used here.
            var scene = Boot(TrainerNames.senior);
            var seen = new List<(int, int, string)>();
            foreach (var stars in new[] { 4, 3, 1, 4, 6 })
            {
                scene.GameManager.AddStars(stars);
                seen.Add((scene.GameManager.totalStars, scene.Core.GetScore(), scene.Web.CertificateUrl.Split('/').Last()));
            }

            // Traced additions: 4 gives total 4, score 1, certificate 1. Then +3 gives 7, score 1,
            // certificate 1. Then +1 gives 8, score 1, certificate 2. Then +4 gives 12, score 2,
            // certificate 3. Then +6 gives 18, score 2, certificate 4. The score and the
            // certificate level rise at different totals.
            Assert.Equal(new[] { (4, 1, "1"), (7, 1, "1"), (8, 1, "2"), (12, 2, "3"), (18, 2, "4") }, seen);
        }

        [Fact]
        public void StarsCounterNamesTheTotalWithTheRightWord()
        {
            var scene = Boot();
            var prefab = Host.MakePrefab(new GameObject("Counter", typeof(RectTransform)));
            prefab.AddComponent<StarsCounterView>()
                .Set("_counterText", Child(prefab.transform, "Count", typeof(TextMeshProUGUI)).GetComponent<TMP_Text>())
                .Set("_counterComment", Child(prefab.transform, "Word", typeof(TextMeshProUGUI)).GetComponent<TMP_Text>());
            var words = new Dictionary<int, string>();
            // The totals cover each word form. 1 and 21 share one form. 2, 4 and 22 share a
            // second. 5, 11, 20 and 25 take a third, so 11 follows 5 rather than 1.
            foreach (var total in new[] { 1, 21, 2, 4, 22, 5, 11, 20, 25 })
            {
                scene.GameManager.totalStars = total;
                // The view reads the total when it is instantiated, so the total is set before
                // each new copy is made.
                var counter = UnityEngine.Object.Instantiate(prefab, scene.AdditionalWindows.transform);
                Assert.Equal(total.ToString(), counter.transform.Find("Count").GetComponent<TMP_Text>().text);
                words[total] = counter.transform.Find("Word").GetComponent<TMP_Text>().text;
            }

            Assert.Equal(new[] { "балл", "балл", "балла", "балла", "балла", "баллов", "баллов", "баллов", "баллов" }, words.Values);
        }

        [Fact]
        public void FinalScreenRestartsOrExitsToTheCertificateWithTheStarsReset()
        {
            var scene = Boot(setUp: s =>
            {
                Play(s, "LoadGame", Marker(s, "game loaded"));
                Play(s, "OpenCertificate", Marker(s, "certificate"));
            });
            var prefab = Host.MakePrefab(new GameObject("Final", typeof(RectTransform)));
            prefab.AddComponent<FinalScreen>().Set("_restartButton", Button(prefab.transform, "Restart"))
                .Set("_exitButton", Button(prefab.transform, "Exit")).Set("_animation", Clips(prefab, "FinalWindowDissappear"));
            // Clears the marks so the assertions below count only marks from the final screen's
            // buttons.
            Mark.Marks.Clear();

            scene.GameManager.totalStars = 9;
            var final = UnityEngine.Object.Instantiate(prefab, scene.AdditionalWindows.transform);
            Click(final.transform.Find("Restart").GetComponent<Button>());
            Host.Step();
            // Restart resets the stars, plays the disappear clip and sends LoadGame.
            Assert.Equal(0, scene.GameManager.totalStars);
            Assert.True(final.GetComponent<Animation>().IsPlaying("FinalWindowDissappear"));
            Assert.Equal(new[] { "game loaded" }, Mark.Marks);

            scene.GameManager.totalStars = 9;
            final = UnityEngine.Object.Instantiate(prefab, scene.AdditionalWindows.transform);
            Click(final.transform.Find("Exit").GetComponent<Button>());
            // Exit is clicked twice, yet only one certificate mark follows. Exit also switches the
            // selected class to classSelector and resets the stars.
            Click(final.transform.Find("Exit").GetComponent<Button>());
            Host.Step();
            Assert.Equal(0, scene.GameManager.totalStars);
            Assert.Equal("classSelector", scene.Flowchart.GetVariable("SelectedClass").Value);
            Assert.Equal(new[] { "game loaded", "certificate" }, Mark.Marks);
        }

        [Fact]
        public void ScreenOrientationEventFiresOnceForEachChange()
        {
            Boot();
            var seen = new List<ScreenOrientation>();
            Action<ScreenOrientation> record = seen.Add;
            ScreenOrientationChangeObserver.OnScreenOrientationChanged += record;
            try
            {
                // The three frames before any change let the observer settle, so the starting
                // orientation is not reported as a change.
                Host.Step(3);
                Screen.orientation = ScreenOrientation.Portrait;
                Host.Step(3);
                Screen.orientation = ScreenOrientation.LandscapeRight;
                Host.Step(3);
            }
            finally
            {
                // The event is static, so the handler is removed in a finally block. Otherwise it
                // would keep recording during later tests, even after a failed assertion.
                ScreenOrientationChangeObserver.OnScreenOrientationChanged -= record;
            }

            Assert.Equal(new[] { ScreenOrientation.Portrait, ScreenOrientation.LandscapeRight }, seen);
        }
    }
}
