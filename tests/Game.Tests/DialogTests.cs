/*
 * Plays dialog lines in the museum. The visitor comes in from a prefab to a side slot of the
 * dialog window; the guide already stands on the location with a grey skeleton, a camera pivot and
 * an offset of (300, -100). Dialogs adds a block that loads the museum, runs one dialog command
 * per line and then leaves a marker. The tests follow the speakers' placement, the highlight and
 * camera zoom on the speaker, and the cleanup at the end. They also cover a line with no
 * character, a sprite portrait, and going back with the back button, which restores the location
 * state of an earlier line.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using Fungus;
using PrivaVex.Commands;
using PrivaVex.Data;
using PrivaVex.Gameplay;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Example.MainScene;

namespace Game.Tests
{
    /// <summary>
    /// A museum with the guide standing on it, and a visitor who is not on the location.
    /// </summary>
    public class DialogTests : GameTest
    {
        /// <summary>
        /// The visitor has a prefab and is brought into the window; the guide has none and exists
        /// only as the CharacterLocation placed on the museum.
        /// </summary>
        private readonly CharacterData _guide, _visitor;

        public DialogTests()
        {
            var visitorPrefab = Host.MakePrefab(new GameObject("Visitor", typeof(RectTransform)));
            Skeleton(visitorPrefab.transform);
            visitorPrefab.AddComponent<CharacterUi>();
            _visitor = Character("Visitor", visitorPrefab);
            _guide = Character("Guide", null);
        }

        /// <summary>
        /// Both characters fall back to "idle" and "talk", which the skeleton below defines, and
        /// get an in-game name with a suffix so the name label can be told from the object name.
        /// </summary>
        private static CharacterData Character(string name, GameObject prefab) =>
            Asset<CharacterData>(name).Set("objectName", name).Set("objectPrefab", prefab).Set("inGameName", name + " (in game)")
                .Set("characterColor", Color.blue).Set("fallbackIdleAnimation", "idle").Set("fallbackLipsyncAnimation", "talk");

        /// <summary>
        /// The three animations are one second long, and every line asks for "wave".
        /// </summary>
        private static SkeletonGraphic Skeleton(Transform parent)
        {
            var skeleton = Asset<SkeletonDataAsset>("Skeleton").Set("animations",
                new List<AnimationInfo> { new AnimationInfo("idle", 1), new AnimationInfo("talk", 1), new AnimationInfo("wave", 1) });
            var graphic = Child(parent, "Graphic", typeof(SkeletonGraphic)).GetComponent<SkeletonGraphic>();
            graphic.skeletonDataAsset = skeleton;
            graphic.startingAnimation = "idle";
            return graphic;
        }

        /// <summary>
        /// The set-up runs before boot, so the guide and the Talk block become part of the museum
        /// prefab and the flowchart from the start.
        /// </summary>
        private MainScene Dialogs(params (CharacterData data, string text)[] lines) => Boot(setUp: s =>
        {
            var state = s.Museum.ObjectPrefab.transform.Find("Target/State0");
            var guide = Child(state, "Guide");
            guide.transform.localPosition = new Vector3(300, -100);
            Skeleton(guide.transform).color = new Color(0.5f, 0.5f, 0.5f);
            guide.AddComponent<CharacterLocation>().Set("data", _guide).Set("cameraPivot", (RectTransform)Child(guide.transform, "Pivot").transform);
            // Command 0 is the scene load, so the first line is command 1 and the marker is last.
            Play(s, "Talk", new Command[] { LoadScene(s, s.Museum) }.Concat(lines.Select(l => Line(s, l.data, l.text))).Append(Marker(s, "dialogs over")).ToArray());
        });

        /// <summary>
        /// Every line puts the window's portrait on the left and zooms the camera 1.5 times.
        /// </summary>
        private static ControlDialog Line(MainScene scene, CharacterData data, string text) =>
            scene.Command<ControlDialog>().Set("_data", data).Set("storyText", text).Set("_animationName", "wave")
                .Set("_portraitPositions", DialogScenePositions.Left).Set("_zoomAmount", 1.5f);

        private static string Story(MainScene scene) => scene.Objects["StoryText"].GetComponent<SuperTextMesh>().text;

        /// <summary>
        /// Two screen clicks per line; in the back-button test a single click is not enough to
        /// reach the next line.
        /// </summary>
        private static void ReadLine()
        {
            ClickScreen();
            ClickScreen();
        }

        [Fact]
        public void ARunOfLinesShowsTheWindowPlacesTheSpeakersAndEndsWithEveryoneBackInPlace()
        {
            var scene = Dialogs((_visitor, "Hello"), (_guide, "Welcome"), (_guide, "Come in"));
            var hello = new AudioClip("Hello", 2);
            // Index 1 is the visitor's "Hello", the first line after the scene load.
            scene.Flowchart.FindBlock("Talk").CommandList[1].Set("voiceOverClip", hello);
            Send(scene, "Talk");
            Host.RunUntil(() => Story(scene) == "Hello");
            var nameText = scene.Objects["NameText"];
            Assert.Equal("Visitor (in game)", nameText.GetComponent<SuperTextMesh>().text);
            Assert.Equal((Vector2)scene.DialogWindow.Get<Vector3>("titlePosLeft"), ((RectTransform)nameText.transform).anchoredPosition);
            Host.Run(1);
            var visitor = scene.Objects["Left"].transform.GetChild(0);
            // In the left slot the visitor is mirrored on x and sits at the slot's origin, at full
            // colour and playing "wave".
            Assert.Equal(new Vector3(-1, 1, 1), visitor.localScale);
            Assert.Equal(Vector3.zero, visitor.localPosition);
            Assert.Equal(Color.white, visitor.GetComponentInChildren<SkeletonGraphic>().color);
            Assert.Equal("wave", visitor.GetComponentInChildren<SkeletonGraphic>().AnimationState.GetCurrent(0).Animation.Name);

            ReadLine();
            Host.RunUntil(() => Story(scene) == "Welcome");
            Host.Run(1);
            Assert.True(Logged("DIALOG_IS_ACTIVE"));
            var guide = scene.SceneCanvas.CurrentScene.GetComponentInChildren<CharacterLocation>().GetComponentInChildren<SkeletonGraphic>();
            // The guide speaks from the location, and the name label moves to the right-hand title
            // position.
            Assert.Equal((Vector2)scene.DialogWindow.Get<Vector3>("titlePosRight"), ((RectTransform)nameText.transform).anchoredPosition);
            // While speaking, the guide is scaled above 1 and lifted from its 0.5 grey to nearly
            // white.
            Assert.True(guide.transform.localScale.x > 1.02f && guide.color.r > 0.9f);
            var target = scene.SceneCanvas.CurrentScene.target;
            // The pivot is the guide's spot as a fraction of a 1920 by 1080 target: x = (300 +
            // 960) / 1920 = 0.65625 and y = (540 - 100) / 1080 ≈ 0.407, so the zoom centres on the
            // speaker.
            Assert.Equal(new Vector2((300 + 960) / 1920f, (1080 / 2f - 100) / 1080), target.pivot);
            Assert.Equal(1.5f, target.localScale.x, 2);

            ReadLine();
            Host.RunUntil(() => Story(scene) == "Come in");
            ReadLine();
            Assert.Contains("dialogs over", Mark.Marks);
            Host.Run(1.5f);
            Assert.False(scene.DialogWindow.GetComponent<CanvasGroup>().interactable);
            Assert.Equal("Come in", Story(scene));
            // Only the first line has a voice-over clip, and it must have played exactly once.
            Assert.Single(scene.DialogWindow.GetComponent<AudioSource>().PlayedClips, hello);
            // With the run over, the zoom is back to 1 and the guide is back to about its normal
            // size.
            Assert.Equal(1, target.localScale.x, 2);
            Assert.True(guide.transform.localScale.x < 1.01f);
            // The visitor's copy has been destroyed, and Unity's equality counts a destroyed
            // object as null.
            Assert.True(visitor == null);
            Assert.Empty(Errors());
        }

        [Fact]
        public void ALineWithoutACharacterEndsTheOpenDialogAndTheSpriteVariantRecoloursTheBackdropAndShowsItsSprite()
        {
            // The second line has no character, which closes the open dialog and empties the left
            // slot.
            var scene = Dialogs((_visitor, "Hi"), (null, ""));
            var paintedPrefab = Host.MakePrefab(new GameObject("Painted", typeof(RectTransform)));
            Child(paintedPrefab.transform, "Portrait", typeof(Image));
            paintedPrefab.AddComponent<CharacterUi>();
            var portrait = new Sprite();
            scene.AddBlock("Sprite", "Sprite", scene.Command<ControlDialogWithSprite>().Set("_data", Character("Painted", paintedPrefab)).Set("storyText", "Look")
                .Set("_sprite", portrait).Set("_portraitPositions", DialogScenePositions.Right).Set("_controlBackColor", true).Set("_characterBackColor", Color.red));
            Send(scene, "Talk");
            Host.RunUntil(() => Story(scene) == "Hi");
            ReadLine();
            Assert.Contains("dialogs over", Mark.Marks);
            Host.Run(1.5f);
            Assert.False(scene.DialogWindow.GetComponent<CanvasGroup>().interactable);
            Assert.Equal(0, scene.Objects["Left"].transform.childCount);

            Send(scene, "Sprite");
            // The backdrop colour is in place as soon as the block is sent, before the text
            // appears.
            Assert.Equal(Color.red, scene.Objects["CharacterBack"].GetComponent<Image>().color);
            Host.RunUntil(() => Story(scene) == "Look");
            Host.Run(1);
            Assert.True(scene.DialogWindow.GetComponent<CanvasGroup>().interactable);
            Assert.Equal(1, scene.Objects["Right"].transform.childCount);
            Assert.Same(portrait, scene.Objects["Right"].GetComponentInChildren<Image>().sprite);
        }

        /// <summary>
        /// Moves the museum to a numbered state; GoTo(2) refers to State2, which the back-button
        /// test adds.
        /// </summary>
        private static GoToNextLocationState GoTo(MainScene scene, int state) =>
            scene.Command<GoToNextLocationState>().Set("_sceneState", new SceneStateData { SceneType = SceneStateId.Museum, StateId = state });

        /// <summary>
        /// The alpha of each state holder in the current scene, taken in child order.
        /// </summary>
        private static float[] States(MainScene scene) =>
            scene.SceneCanvas.CurrentScene.GetComponentsInChildren<SceneStateHolder>().Select(h => h.GetComponent<CanvasGroup>().alpha).ToArray();

        [Fact]
        public void BackButtonCompletesTheLineThenGoesBackRestoringTheEarlierLocationState()
        {
            var scene = Boot(setUp: s =>
            {
                Stretched(s.Museum.ObjectPrefab.transform.Find("Target"), "State2", typeof(CanvasGroup)).AddComponent<SceneStateHolder>()
                    .Set("_sceneStateData", new SceneStateData { SceneType = SceneStateId.Museum, StateId = 2 });
                // The commands run in this order: load, state 2, "One", state 0, then the longer
                // "Two" line.
                Play(s, "Talk", LoadScene(s, s.Museum), GoTo(s, 2), Line(s, _visitor, "One"), GoTo(s, 0), Line(s, _visitor, "Two, a longer line"));
            });
            var back = scene.Objects["BackButton"].GetComponent<Button>();
            Send(scene, "Talk");
            Host.RunUntil(() => Story(scene) == "One");
            Assert.False(back.interactable);
            ClickScreen();
            // One click after "One" moves on, but the longer line is not yet fully shown; from
            // then on, back can be used.
            Assert.NotEqual("Two, a longer line", Story(scene));
            Assert.True(back.interactable);

            Click(back);
            // The first back press only completes the text that is being shown.
            Assert.Equal("Two, a longer line", Story(scene));
            Host.Run(0.5f);
            // State 0 is fully shown and the rest are hidden.
            Assert.Equal(new[] { 1f, 0f, 0f }, States(scene));

            Click(back);
            Assert.True(Host.RunUntil(() => Story(scene) == "One", 2));
            Host.Run(0.5f);
            // The second press returns to "One" and brings back State2, the third entry, which was
            // active when "One" was shown.
            Assert.Equal(new[] { 0f, 0f, 1f }, States(scene));
        }

        [Fact]
        public void BackFromTheEndStateOfTheHillAppliesItsLastLineStateAtOnce()
        {
            var scene = Boot(setUp: s =>
            {
                Play(s, "Talk", LoadScene(s, s.Museum), Line(s, _visitor, "Last"), GoTo(s, (int)SceneStateNumber.SceneTheEnd), Line(s, _visitor, "The end"));
            });
            Send(scene, "Talk");
            Host.RunUntil(() => Story(scene) == "Last");
            ReadLine();
            Host.RunUntil(() => Story(scene) == "The end");
            Host.Run(0.5f);
            // The end state is the second of the museum's two holders, and it is shown once "The
            // end" is up.
            Assert.Equal(new[] { 0f, 1f }, States(scene));

            Click(scene.Objects["BackButton"].GetComponent<Button>());
            Host.RunUntil(() => Story(scene) == "Last");
            Host.Run(0.5f);
            // Back to "Last" shows the first state again.
            Assert.Equal(new[] { 1f, 0f }, States(scene));
        }
    }
}
