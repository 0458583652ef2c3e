using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Example;
using PrivaVex;
using PrivaVex.Managers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BootTests : GameTest
    {
        /// <summary>
        /// Static, so both manager subclasses write to the same list and it survives from one test
        /// to the next; the ordering test clears it before it builds a scene.
        /// </summary>
        private static readonly List<string> InitOrder = new List<string>();

        private class SlowManager : ManagerCL
        {
            public override IEnumerator Init(CoreCL core)
            {
                InitOrder.Add(GetType().Name + " starts");
                yield return base.Init(core);
                // The extra frame after the base initialisation keeps each manager unfinished
                // across at least one step, so a check after a single step can show the next
                // manager has not started yet.
                yield return null;
                InitOrder.Add(GetType().Name + " ends");
            }
        }

        private class FirstManager : SlowManager { }

        private class SecondManager : SlowManager { }

        private static int GameStartedMetrics() => Debug.Messages.Count(m => m.message == "YandexMetrica.Send: game_started");

        [Fact]
        public void MainSceneBootsAndRunsTheLoadGameBlockToTheCertificate()
        {
            var scene = MainScene.Build(TrainerNames.middle);
            scene.AddBlock("Zeta", null);
            scene.AddBlock("Alpha", null);
            scene.Activate();
            Assert.False(scene.Core.GameReady);

            Assert.True(Host.RunUntil(() => Application.QuitRequested, 10));
            Assert.True(scene.Core.GameReady);
            Assert.Equal(1, GameStartedMetrics());
            Assert.Equal("middle", scene.Flowchart.GetVariable("SelectedClass").Value);
            // Zeta is added before Alpha, yet the expected list is alphabetical with LoadGame
            // between them, so the blocks are expected in name order rather than insertion order.
            Assert.Equal(new[] { "Alpha", "LoadGame", "Zeta" }, scene.GameManager.blocks.Select(b => b.BlockName));
            var museum = scene.SceneCanvas.CurrentScene;
            Assert.Equal(scene.Museum, scene.Flowchart.GetVariable("ActiveScene").Value);
            Host.Run(0.5f);
            Assert.Equal(new[] { 0f, 1f }, museum.GetComponentsInChildren<CanvasGroup>().Select(g => g.alpha));
            Assert.Empty(Errors());
        }

        [Fact]
        public void ManagersInitialiseOneAfterAnotherInChildOrderBeforeTheGameIsReady()
        {
            InitOrder.Clear();
            var scene = MainScene.Build();
            // Second is moved to the front first and then First in front of it, which leaves First
            // at index 0 and Second at index 1, ahead of the scene's own managers.
            MainScene.Child(scene.Root.transform, "Second", typeof(SecondManager)).transform.SetAsFirstSibling();
            MainScene.Child(scene.Root.transform, "First", typeof(FirstManager)).transform.SetAsFirstSibling();
            scene.Activate();
            Host.Step();
            Assert.Equal(new[] { "FirstManager starts" }, InitOrder);
            Assert.False(scene.Core.GameReady);

            Host.RunUntil(() => scene.Core.GameReady);
            Assert.Equal(new[] { "FirstManager starts", "FirstManager ends", "SecondManager starts", "SecondManager ends" }, InitOrder);
        }

        [Fact]
        public void TwoManagersOfOneTypeStopTheBootBeforeGameReady()
        {
            var scene = MainScene.Build();
            MainScene.Child(scene.Root.transform, "SecondControls", typeof(ControlsManager));
            scene.Activate();
            Host.Run(3);
            Assert.False(scene.Core.GameReady);
            Assert.Equal(0, GameStartedMetrics());
            // The expected text is the one .NET's Dictionary gives when a key is added twice, with
            // one entry per manager type.
            Assert.Contains(Errors(), e => e.Contains("same key"));
            Assert.Null(scene.Flowchart.GetVariable("SelectedClass").Value);
        }

        [Fact]
        public void GetManagerMatchesOnlyTheExactRegisteredType()
        {
            var scene = MainScene.Build().Activate();
            Host.RunUntil(() => scene.Core.GameReady);
            Assert.Same(scene.Web, scene.Core.GetManager(typeof(WebManager)));
            // The lookup is keyed by the exact type, so asking for the base class finds nothing
            // and the dictionary indexer throws.
            Assert.Throws<KeyNotFoundException>(() => scene.Core.GetManager(typeof(ManagerCL)));
        }
    }
}
