using System;
using System.Collections.Generic;
using System.Linq;
using Example;
using Fungus;
using PrivaVex;
using PrivaVex.Commands;
using PrivaVex.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// The engine is static: every test starts from an empty world.
    /// </summary>
    public abstract class GameTest
    {
        protected GameTest()
        {
            Host.Reset();
            Mark.Marks.Clear();
        }

        protected static string[] Errors() =>
            Debug.Messages.Where(m => m.type == LogType.Error || m.type == LogType.Exception).Select(m => m.message).ToArray();

        protected static bool Logged(string message) => Debug.Messages.Any(m => m.message == message);

        /// <summary>The main scene of the example, without its LoadGame block, booted until the game is ready.</summary>
        protected static MainScene Boot(TrainerNames trainer = TrainerNames.junior, Action<MainScene> setUp = null,
            BuildType buildType = BuildType.AlmerenInternalBuild)
        {
            var scene = MainScene.Build(trainer, buildType);
            UnityEngine.Object.DestroyImmediate(scene.LoadGameBlock);
            setUp?.Invoke(scene);
            scene.Activate();
            Assert.True(Host.RunUntil(() => scene.Core.GameReady));
            Host.Step(2);
            return scene;
        }

        /// <summary>Waits for the win screen to take clicks, continues, and the minigame is completed without errors.</summary>
        protected static void Wins(PrivaVex.Gameplay.MinigameCl game)
        {
            var window = game.transform.Find("WinLoseWindow");
            Assert.True(Host.RunUntil(() => window.GetComponent<CanvasGroup>().interactable, 10));
            Click(window.Find("Continue").GetComponent<Button>());
            Assert.True(game.gameCompleted);
            Assert.Empty(Errors());
        }

        protected static void Click(Selectable control) => control.OnPointerClick(new PointerEventData(null));

        /// <summary>A click of the left mouse button in the next frame, as the dialog input reads it.</summary>
        protected static void ClickScreen()
        {
            Input.SetMouse(Vector3.zero, true);
            Host.Step();
            Input.SetMouse(Vector3.zero, false);
            Host.Step();
        }

        protected static void Send(MainScene scene, string message)
        {
            scene.GameManager.SendFungusMessage(message);
            Host.Step();
        }

        protected static Block Play(MainScene scene, string name, params Command[] commands) => scene.AddBlock(name, name, commands);

        protected static LoadSceneCommand LoadScene(MainScene scene, SceneData data) =>
            scene.Command<LoadSceneCommand>().Set("data", data);

        protected static LoadMinigameCommand LoadMinigame(MainScene scene, MinigameData data) =>
            scene.Command<LoadMinigameCommand>().Set("data", data);

        protected static Mark Marker(MainScene scene, string label) => scene.Command<Mark>().Set("label", label);

        protected static SceneData SceneWith(string name, GameObject prefab) =>
            MainScene.Asset<SceneData>(name).Set("objectName", name).Set("objectPrefab", prefab);
    }

    /// <summary>A test's command: notes that the block reached it, then goes on.</summary>
    public class Mark : Command
    {
        public static readonly List<string> Marks = new List<string>();
        [SerializeField] private string label;

        public override void OnEnter()
        {
            Marks.Add(label);
            Continue();
        }
    }
}
