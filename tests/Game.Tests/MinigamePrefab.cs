/*
 * Builds a minigame prefab in the test host holding every child MinigameCl looks up by name. These
 * include the stretched main parent, background, stars, win/lose window, rules and tutorial parts,
 * debug buttons and a flowchart. The flowchart has four outcome blocks, each of which only records
 * a Mark with its own name. It then adds the game component TGame and creates a TData asset
 * pointing at the prefab, with one rules page and two hints. Tests set their own fields on Game
 * and Data before Load. Load queues a block in the main scene that loads the data and waits for
 * the game's end, then returns the loaded instance.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using Example;
using Fungus;
using PrivaVex.Commands;
using PrivaVex.Data;
using PrivaVex.Gameplay;
using Spine;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Example.MainScene;

namespace Game.Tests
{
    /// <summary>
    /// A minigame prefab with every part MinigameCl looks up by name, and its data. Each
    /// minigame's test adds its own parts under Main and sets its own fields.
    /// </summary>
    public class MinigamePrefab<TGame, TData> where TGame : MinigameCl where TData : MinigameData
    {
        /// <summary>
        /// The template prefab; Load returns the instance the scene creates from it, not this
        /// object.
        /// </summary>
        public readonly GameObject Prefab;
        public readonly TGame Game;
        public readonly TData Data;
        public readonly Transform Main;

        public MinigamePrefab(string name = "Minigame")
        {
            // Anchors 0 to 1 with a zero size delta stretch the root over its parent.
            Prefab = Host.MakePrefab(new GameObject(name, typeof(RectTransform)));
            var rect = (RectTransform)Prefab.transform;
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.sizeDelta = Vector2.zero;
            Clips(Prefab, "SwitchStageEnable", "SwitchStageDisable");
            var t = Prefab.transform;
            // MainParent gets the show animation clip; per-game parts are added under Main.
            Main = Clips(Stretched(t, "MainParent"), "MainParentShowAnimation").transform;

            Clips(Stretched(t, "MinigameBackground", typeof(Image)), "BackgroundCorrectAnim", "BackgroundErrorAnim")
                .gameObject.AddComponent<BackgroundAnimationControl>();
            var stars = Child(t, "StarsController");
            var slider = Child(stars.transform, "StarsSlider", typeof(Slider)).GetComponent<Slider>();
            // Max value 3 matches the three stars created below.
            slider.maxValue = 3;
            stars.AddComponent<StarsController>().Set("_slider", slider)
                .Set("_starsAnimations", Enumerable.Range(1, 3).Select(i => Clips(Child(stars.transform, $"Star{i}"), "StarDisappear")).ToArray());

            var winLose = Child(t, "WinLoseWindow", typeof(CanvasGroup));
            // The win/lose window starts neither interactable nor blocking raycasts.
            winLose.GetComponent<CanvasGroup>().interactable = winLose.GetComponent<CanvasGroup>().blocksRaycasts = false;
            Clips(winLose, "WinLoseScreenDefault", "WinLoseScreenAppear", "WinLoseScreenDisappear");
            winLose.AddComponent<WinLoseScreen>()
                .Set("_scoreCountText", Child(winLose.transform, "Score", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>())
                .Set("_scoreCommentText", Child(winLose.transform, "Comment", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>())
                .Set("continueButton", Button(winLose.transform, "Continue"));

            Child(t, "MinigameTitle", typeof(TextMeshProUGUI));
            Child(t, "RulesText", typeof(TextMeshProUGUI));
            var rules = Child(t, "RulesParent", typeof(ScrollRect));
            rules.GetComponent<ScrollRect>().content = (RectTransform)Child(rules.transform, "Content").transform;
            Child(t, "Scrollbar", typeof(Scrollbar));
            Clips(Child(t, "Rules"), "RulesPanelDefault", "RulesPanelOpen", "RulesPanelClose");
            Button(t, "Panel");
            Button(t, "CloseButton");
            Child(t, "RaycastBlocker", typeof(Image));
            Button(t, "ShowTutorialButton");
            foreach (var picture in new[] { "TutorialPicture", "TutorialPicturePrevious", "TutorialBgHelperBlocker" })
                Child(t, picture, typeof(Image));

            var flowchart = Child(t, "Flowchart", typeof(Flowchart));
            // Each outcome block's only command is a Mark labelled with the block's name.
            // Mark.Marks therefore records, in order, which outcome blocks ran, and tests assert
            // on that list.
            foreach (var block in new[] { "StartMgBlock", "ErrorInMgBlock", "FailMgBlock", "CompleteMgBlock" })
                flowchart.AddComponent<Block>().Set("blockName", block)
                    .Set("commandList", new List<Command> { flowchart.AddComponent<Mark>().Set("label", block) });

            Game = Prefab.AddComponent<TGame>();
            // DebugButtons is a non-public nested type of MinigameCl, so it is reached by
            // reflection and its three button fields are filled one by one.
            var debugButtons = typeof(MinigameCl).GetNestedType("DebugButtons", BindingFlags.NonPublic);
            var buttons = Activator.CreateInstance(debugButtons);
            foreach (var field in new[] { "losePointButton", "correctButton", "endGameButton" })
                debugButtons.GetField(field).SetValue(buttons, Button(t, field));
            Game.Set("_debugButtons", buttons);
            // One error point loses, and the data holds one rules page and one list of two hints;
            // tests may override any of these.
            Data = Asset<TData>(name).Set("objectName", name).Set("objectPrefab", Prefab)
                .Set("helperCharacterPrefab", Helper())
                .Set("_errorPointsLose", 1f)
                .Set("_minigameRules", new List<MinigameRules>
                {
                    new MinigameRules { stageRules = new List<MinigameRules.LevelStruct> { new MinigameRules.LevelStruct { title = "Rules", rulesText = "Play" } } }
                })
                .Set("_helperText", new List<MinigameHelps> { new MinigameHelps { stageHelps = new List<string> { "Hint 1", "Hint 2" } } });
        }

        /// <summary>
        /// Searches inactive buttons too; First throws if no button has the name.
        /// </summary>
        public static Button Part(MinigameCl game, string name) => game.GetComponentsInChildren<Button>(true).First(b => b.name == name);

        /// <summary>
        /// Finds a flowchart block by name, including inactive ones, so tests can add commands to
        /// it before loading.
        /// </summary>
        public Block Block(string name) => Prefab.GetComponentsInChildren<Block>(true).First(b => b.BlockName == name);

        /// <summary>The helper character: a Spine skeleton that idles and talks.</summary>
        private static GameObject Helper()
        {
            // The skeleton asset lists "idle" and "talk" animations, which the character data
            // names as its fallback idle and lip-sync animations.
            var skeleton = Asset<SkeletonDataAsset>("HelperSkeleton")
                .Set("animations", new List<AnimationInfo> { new AnimationInfo("idle", 1), new AnimationInfo("talk", 1) });
            var character = Asset<CharacterData>("Helper").Set("fallbackIdleAnimation", "idle").Set("fallbackLipsyncAnimation", "talk");
            var prefab = Host.MakePrefab(new GameObject("Helper", typeof(RectTransform)));
            Child(prefab.transform, "Skeleton", typeof(SkeletonGraphic)).GetComponent<SkeletonGraphic>().skeletonDataAsset = skeleton;
            prefab.AddComponent<HelperCharacter>()._data = character;
            return prefab;
        }

        /// <summary>
        /// Loads the minigame from a block of the main flowchart, starts it (with the start command,
        /// or else by its start dialog alone) and waits for its end.
        /// </summary>
        public TGame Load(MainScene scene, string block = "Play", bool startCommand = true)
        {
            // Command order: load the data, optionally start it, wait for the minigame's end, then
            // mark "<block> ended" so a test can see the wait finished.
            var commands = new List<Command> { scene.Command<LoadMinigameCommand>().Set("data", Data) };
            if (startCommand) commands.Add(scene.Command<StartCurrentMinigameCommand>());
            commands.Add(scene.Command<WaitForMinigameEndCommand>());
            commands.Add(scene.Command<Mark>().Set("label", block + " ended"));
            scene.AddBlock(block, block, commands.ToArray());
            // Sends the block's name as a Fungus message to the scene's game manager.
            scene.GameManager.SendFungusMessage(block);
            // Runs the host until the block reaches the wait command, by which point the minigame
            // is loaded.
            Host.RunUntil(() => scene.Flowchart.FindBlock(block).ActiveCommand is WaitForMinigameEndCommand);
            // The cast throws if the current minigame is not a TGame.
            return (TGame)scene.MinigameCanvas.CurrentMinigame;
        }
    }
}
