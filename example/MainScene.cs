/*
 * Builds an inactive Unity hierarchy under a root named Core: camera, controls, sound and web
 * managers; a main canvas with the scene, minigame, loading, dialog, help, settings and
 * additional-window canvases; a debug canvas; and a Fungus flowchart whose one block loads the
 * Museum location. The root is turned off before any component is added, so nothing under it runs
 * Awake or OnEnable until Activate. Static helpers make UI children, animation clips and assets,
 * and the private Named helpers also record each object in Objects by name. Components are wired
 * by chained Set calls that name their fields, and Command and AddBlock need the Flowchart that
 * BuildGameManager sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fungus;
using PrivaVex;
using PrivaVex.Canvases;
using PrivaVex.Commands;
using PrivaVex.Data;
using PrivaVex.Gameplay;
using PrivaVex.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// What Unity does when it opens the main scene: the scene's hierarchy, built in code while
    /// inactive, with its serialized fields set. Art the scene would hold is left blank.
    /// </summary>
    public class MainScene
    {
        /// <summary>
        /// Every clip made by Clips lasts this many seconds. The loading screen's LoadingScreen
        /// clip is the only one added with its own length, 2.7333 s.
        /// </summary>
        public const float ClipLength = 0.25f;

        public GameObject Root;
        public CoreCL Core;
        public GameManager GameManager;
        public Flowchart Flowchart;
        public Block LoadGameBlock;
        public SceneData Museum;
        public SoundManager Sound;
        public AudioSource Music, Effects;
        public WebManager Web;
        public MainCanvasManager Canvases;
        public SceneCanvas SceneCanvas;
        public MinigameCanvas MinigameCanvas;
        public LoadingScreenCanvas LoadingScreen;
        public DialogCanvas DialogCanvas;
        public DialogWindow DialogWindow;
        public HelpCanvas HelpCanvas;
        public SettingsCanvas Settings;
        public AdditionalWindowsCanvas AdditionalWindows;
        public DebugCanvasManager DebugCanvas;
        /// <summary>
        /// Holds the objects made through Named or NamedButton, keyed by object name, and a later
        /// object with the same name replaces the earlier entry. Objects made directly with Child
        /// or Button, such as BlockButtonTemplate or any Text label, are not recorded.
        /// </summary>
        public readonly Dictionary<string, GameObject> Objects = new Dictionary<string, GameObject>();

        /// <summary>A UI object under a parent; under an inactive or prefab parent it gets no lifecycle yet.</summary>
        public static GameObject Child(Transform parent, string name, params Type[] components)
        {
            // The RectTransform comes with the object, so every child is a UI rect from the start;
            // the listed components are then added in the order given.
            var go = new GameObject(name, typeof(RectTransform));
            // Passing false keeps the child's local position, rotation and scale instead of
            // preserving its world placement, so it starts at its parent's origin.
            go.transform.SetParent(parent, false);
            foreach (var type in components) go.AddComponent(type);
            return go;
        }

        /// <summary>A rect that fills its parent.</summary>
        public static GameObject Stretched(Transform parent, string name, params Type[] components)
        {
            var go = Child(parent, name, components);
            // Anchors on the parent's corners with a zero size delta make the rect exactly the
            // parent's size: under a 1920×1080 parent it is 1920×1080 too.
            var rect = (RectTransform)go.transform;
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.sizeDelta = Vector2.zero;
            return go;
        }

        public static Animation Clips(GameObject go, params string[] names)
        {
            // An existing Animation is reused, so repeated calls on one object add to the same
            // component. Each clip is ClipLength seconds long and is registered under its own
            // name.
            var animation = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
            foreach (var name in names) animation.AddClip(new AnimationClip(name, ClipLength), name);
            return animation;
        }

        /// <summary>
        /// A child carrying an Image and a Button, which is not recorded in Objects.
        /// </summary>
        public static Button Button(Transform parent, string name) => Child(parent, name, typeof(Image), typeof(Button)).GetComponent<Button>();

        public static T Asset<T>(string name) where T : ScriptableObject
        {
            // Each call makes a new instance, so two calls with one name give two separate assets.
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            return asset;
        }

        /// <summary>
        /// The indexer assignment adds or replaces the entry, so the last object made under a name
        /// is the one kept.
        /// </summary>
        private GameObject Named(Transform parent, string name, params Type[] components) =>
            Objects[name] = Child(parent, name, components);

        private Button NamedButton(Transform parent, string name)
        {
            var button = Button(parent, name);
            Objects[name] = button.gameObject;
            return button;
        }

        /// <summary>
        /// With no arguments, the scene is built for the junior trainer and the
        /// AlmerenInternalBuild type. The result is still inactive, so callers chain Activate, as
        /// Program does.
        /// </summary>
        public static MainScene Build(TrainerNames trainer = TrainerNames.junior, BuildType buildType = BuildType.AlmerenInternalBuild)
        {
            var scene = new MainScene();
            scene.BuildCore(trainer, buildType);
            return scene;
        }

        /// <summary>Activates the scene, as Unity does once it is loaded.</summary>
        public MainScene Activate()
        {
            // Turning the root on is what first runs Awake and OnEnable on the components built
            // under it.
            Root.SetActive(true);
            return this;
        }

        private void BuildCore(TrainerNames trainer, BuildType buildType)
        {
            // The root is deactivated before CoreCL or any child is added, so all their lifecycle
            // calls wait for Activate.
            Root = new GameObject("Core", typeof(RectTransform));
            Root.SetActive(false);
            // Set returns the component, which lets the trainer and build type go onto CoreCL in
            // one chain.
            Core = Root.AddComponent<CoreCL>().Set("selectedClass", trainer).Set("buildType", buildType);

            Child(Child(Root.transform, "CameraManager", typeof(CameraManager)).transform, "Main Camera", typeof(Camera));
            Child(Root.transform, "ControlsManager", typeof(ControlsManager));
            // BuildSound must run before BuildCanvases, because BuildSettings hands the settings
            // canvas the Music source created here; in the other order it would pass null.
            BuildSound();
            BuildWeb();
            BuildCanvases();
            BuildDebugPanel();
            BuildGameManager();
        }

        private void BuildSound()
        {
            var go = Child(Root.transform, "SoundManager");
            // Both audio sources sit on the one SoundManager object. Music starts at 0.6 of full
            // volume and Effects at 0.8, and SoundManager is given both by field name.
            Music = go.AddComponent<AudioSource>();
            Music.volume = 0.6f;
            Effects = go.AddComponent<AudioSource>();
            Effects.volume = 0.8f;
            // The library gets one AudioData for each AudioClipType value, each holding a 0.3 s
            // clip named after that value, so every clip type has an entry.
            var library = Asset<SoundLibrary>("SoundLibrary").Set("_audioData",
                Enum.GetValues(typeof(AudioClipType)).Cast<AudioClipType>()
                    .Select(type => new AudioData { ClipType = type, AudioClip = new AudioClip(type.ToString(), 0.3f) }).ToList());
            Sound = go.AddComponent<SoundManager>().Set("_source", Music).Set("_effectsSource", Effects).Set("_soundLibrary", library);
        }

        private void BuildWeb()
        {
            // Enumerable.Range(1, 4) yields four certificate links, numbered 1 to 4.
            Web = Child(Root.transform, "WebManager", typeof(WebManager)).GetComponent<WebManager>()
                .Set("helpUrl", "https://lessons.example/help")
                .Set("helpDialogUrl", "https://lessons.example/help/dialog")
                .Set("_certificateLinks", Enumerable.Range(1, 4).Select(i => new Link { link = $"https://lessons.example/certificate/{i}" }).ToList());
        }

        private static T Canvas<T>(Transform parent, string name) where T : CanvasCL
        {
            // Each canvas fills the main canvas and carries a CanvasGroup plus the two default
            // window clips; its own component T is added last.
            var go = Stretched(parent, name, typeof(CanvasGroup));
            Clips(go, "DefaultWindowAppear", "DefaultWindowDisappear");
            return go.AddComponent<T>();
        }

        // The scene and minigame canvases swap their content between these two animated parents.
        private static void SwapParents(Transform canvas)
        {
            // Parent and AdditionalParent both fill the canvas and carry the same four scene
            // clips, so either one can play any of them.
            foreach (var name in new[] { "Parent", "AdditionalParent" })
                Clips(Stretched(canvas, name), "SceneAppear", "SceneDisappear", "ScenePrepareParent", "ScenePrepareAdditionalParent");
        }

        private void BuildCanvases()
        {
            // The main canvas is then re-anchored at its parent's centre and sized to the screen,
            // which overrides the stretch that Stretched applied.
            var go = Stretched(Root.transform, "MainCanvas", typeof(Canvas));
            ((RectTransform)go.transform).anchorMin = ((RectTransform)go.transform).anchorMax = new Vector2(0.5f, 0.5f);
            ((RectTransform)go.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            // For a 1920×1080 screen, this places the canvas 960 right of and 540 above Root's
            // origin.
            go.transform.localPosition = new Vector3(Screen.width / 2f, Screen.height / 2f);
            Canvases = go.AddComponent<MainCanvasManager>();
            var parent = go.transform;

            // The scene and minigame canvases get the same animation speed of 10 and the same pair
            // of swap parents.
            SceneCanvas = Canvas<SceneCanvas>(parent, "SceneCanvas").Set("_animationSpeed", 10f);
            SwapParents(SceneCanvas.transform);
            MinigameCanvas = Canvas<MinigameCanvas>(parent, "MinigameCanvas").Set("_animationSpeed", 10f);
            SwapParents(MinigameCanvas.transform);

            LoadingScreen = Canvas<LoadingScreenCanvas>(parent, "LoadingScreenCanvas");
            // Transition holds the 0.25 s default clip followed by the 2.7333 s LoadingScreen
            // clip. The loading screen receives that Animation and both clip names by field, along
            // with middlePercentage 50.
            var transition = Clips(Stretched(LoadingScreen.transform, "Transition"), "LoadingScreenDefault");
            transition.AddClip(new AnimationClip("LoadingScreen", 2.7333f), "LoadingScreen");
            LoadingScreen.Set("animation", transition).Set("middlePercentage", 50f)
                .Set("defaultAnimationName", "LoadingScreenDefault").Set("animationName", "LoadingScreen");

            BuildDialogCanvas(parent);
            BuildHelpCanvas(parent);
            BuildSettings(parent);
            AdditionalWindows = Canvas<AdditionalWindowsCanvas>(parent, "AdditionalWindowsCanvas");
        }

        private void BuildDialogCanvas(Transform parent)
        {
            DialogCanvas = Canvas<DialogCanvas>(parent, "DialogCanvas");
            // CharactersController sits on the dialog canvas's object.
            DialogCanvas.gameObject.AddComponent<CharactersController>();
            var t = DialogCanvas.transform;
            // Each of the six positions is an empty child that is recorded in Objects and also
            // keyed in this local dictionary by the same name.
            var positions = new[] { "DisabledLeft", "DisabledRight", "Left", "Right", "HiddenLeft", "HiddenRight" }
                .ToDictionary(n => n, n => Named(t, n).transform);
            // The positions mirror around the centre at height -200: on each side, the active spot
            // is 600 out, the hidden spot 750 and the disabled spot 1200. So Left is (-600, -200)
            // and DisabledRight is (1200, -200).
            positions["DisabledLeft"].localPosition = new Vector3(-1200, -200);
            positions["Left"].localPosition = new Vector3(-600, -200);
            positions["HiddenLeft"].localPosition = new Vector3(-750, -200);
            positions["DisabledRight"].localPosition = new Vector3(1200, -200);
            positions["Right"].localPosition = new Vector3(600, -200);
            positions["HiddenRight"].localPosition = new Vector3(750, -200);
            DialogCanvas.Set("scene", new DialogCanvas.DialogScene
            {
                disabledLeft = positions["DisabledLeft"], disabledRight = positions["DisabledRight"],
                left = positions["Left"], right = positions["Right"],
                hiddenLeft = positions["HiddenLeft"], hiddenRight = positions["HiddenRight"],
            });

            // The window gets CanvasGroup, Writer, DialogInput, its two clips and a voice
            // AudioSource for WriterAudio, all before DialogWindow is added and given its fields.
            var window = Child(t, "DialogWindow", typeof(CanvasGroup), typeof(Writer), typeof(DialogInput));
            Clips(window, "DialogWindowAppear", "DialogWindowDisappear");
            var voice = window.AddComponent<AudioSource>();
            window.AddComponent<WriterAudio>().Set("targetAudioSource", voice);
            // NameText is handed to DialogWindow as a GameObject, while StoryText is handed over
            // as its SuperTextMesh component.
            var nameText = Named(window.transform, "NameText", typeof(SuperTextMesh));
            var storyText = Named(window.transform, "StoryText", typeof(SuperTextMesh));
            // The title positions mirror each other at 500 left or right and 150 up. The back
            // button is recorded in Objects as BackButton.
            DialogWindow = window.AddComponent<DialogWindow>()
                .Set("nameTextGO", nameText).Set("storyText", storyText.GetComponent<SuperTextMesh>())
                .Set("titlePosLeft", new Vector3(-500, 150)).Set("titlePosRight", new Vector3(500, 150))
                .Set("_characterBackImage", Named(window.transform, "CharacterBack", typeof(Image)).GetComponent<Image>())
                .Set("_goToPrevDialogButton", NamedButton(window.transform, "BackButton"));
        }

        private void BuildHelpCanvas(Transform parent)
        {
            HelpCanvas = Canvas<HelpCanvas>(parent, "HelpCanvas");
            var t = HelpCanvas.transform;
            // The text panel is made first so that HelpText can be its child, and the same
            // transform is then passed as helpTextPanel.
            var textPanel = Named(t, "HelpTextPanel");
            // HelpDialog gets four clips and Whole gets two. Blocker, SkipTutorial and
            // HelperButton are buttons directly under the help canvas.
            HelpCanvas.Set("helperButton", NamedButton(t, "HelperButton"))
                .Set("_circle", (RectTransform)Named(t, "Circle").transform)
                .Set("helpDialogAnimation", Clips(Named(t, "HelpDialog"), "HelperAppear", "HelperDisappear", "HelperTalk", "HelperStopTalk"))
                .Set("wholeCanvasAnimation", Clips(Named(t, "Whole"), "HelperShowCircle", "HelperHideCircle"))
                .Set("characterParent", Named(t, "CharacterParent").transform)
                .Set("helpText", Named(textPanel.transform, "HelpText", typeof(SuperTextMesh)).GetComponent<SuperTextMesh>())
                .Set("blockerButton", NamedButton(t, "Blocker"))
                .Set("skipTutorialButton", NamedButton(t, "SkipTutorial"))
                .Set("handObject", Named(t, "Hand"))
                .Set("tutorialScreenshot", Named(t, "TutorialScreenshot", typeof(Image)).GetComponent<Image>())
                .Set("helpTextPanel", (RectTransform)textPanel.transform);
        }

        private void BuildSettings(Transform parent)
        {
            Settings = Canvas<SettingsCanvas>(parent, "SettingsCanvas");
            var t = Settings.transform;
            // The secret menu starts inactive, and everything under it, including the button
            // container and its template, stays hidden until it is turned on.
            var secretMenu = Named(t, "SecretMenu");
            secretMenu.SetActive(false);
            var buttons = Named(secretMenu.transform, "SecretMenuButtons").transform;
            // The template button and its TextMeshPro Text child are made with Button and Child,
            // so neither appears in Objects.
            Child(Button(buttons, "BlockButtonTemplate").transform, "Text", typeof(TextMeshProUGUI));
            // settingsButton takes an array holding a single button, and _source is the same Music
            // AudioSource that SoundManager holds. The Menu object carries the SettingsOpen and
            // SettingsClose clips, whose names are also passed as strings.
            Settings.Set("settingsButton", new[] { NamedButton(t, "SettingsButton") })
                .Set("_animation", Clips(Named(t, "Menu"), "SettingsOpen", "SettingsClose"))
                .Set("openAnimation", "SettingsOpen").Set("closeAnimation", "SettingsClose")
                .Set("restartButton", NamedButton(t, "RestartButton"))
                .Set("helpButton", NamedButton(t, "HelpButton"))
                .Set("helpDialogButton", NamedButton(t, "HelpDialogButton"))
                .Set("_source", Music)
                .Set("_slider", Named(t, "VolumeSlider", typeof(Slider)).GetComponent<Slider>())
                .Set("_secretMenuButton", NamedButton(t, "SecretMenuButton"))
                .Set("_secretMenu", secretMenu)
                .Set("_secretMenuButtonsParent", buttons);
        }

        private void BuildDebugPanel()
        {
            // DebugCanvas is a sibling of MainCanvas under Root and fills Root; its panel starts
            // inactive.
            var go = Stretched(Root.transform, "DebugCanvas");
            var panel = Named(go.transform, "DebugPanel");
            panel.SetActive(false);
            // The button prefab is built outside Root. Image and Button sit on the prefab itself
            // with a TextMeshPro Text child below, and StartBlockButton references both.
            var prefab = Host.MakePrefab(new GameObject("StartBlockButton", typeof(RectTransform)));
            var label = Child(prefab.transform, "Text", typeof(TextMeshProUGUI));
            var button = prefab.AddComponent<Image>().gameObject.AddComponent<Button>();
            prefab.AddComponent<StartBlockButton>().Set("_button", button).Set("_buttonText", label.GetComponent<TextMeshProUGUI>());
            // The open button sits directly under the debug canvas, while the close button and the
            // DebugButtons container sit inside the panel.
            DebugCanvas = go.AddComponent<DebugCanvasManager>()
                .Set("_openPanelButton", NamedButton(go.transform, "OpenDebugPanel"))
                .Set("_closePanelButton", NamedButton(panel.transform, "CloseDebugPanel"))
                .Set("_debugPanel", panel)
                .Set("_buttonPrefab", prefab.GetComponent<StartBlockButton>())
                .Set("_buttonsContainer", Named(panel.transform, "DebugButtons").transform);
        }

        private void BuildGameManager()
        {
            // The Flowchart sits on the GameManager object, and Command and AddBlock add their
            // components to that same object, so this must run before either is used.
            var go = Child(Root.transform, "GameManager", typeof(Flowchart));
            Flowchart = go.GetComponent<Flowchart>();
            foreach (var key in new[] { "SelectedClass", "ActiveScene", "ActiveMinigame" })
                go.AddComponent<Variable>().Set("key", key);
            GameManager = go.AddComponent<GameManager>();

            // The Museum data names its object Museum and holds the prefab that BuildMuseum
            // returns.
            Museum = Asset<SceneData>("Museum").Set("objectName", "Museum").Set("objectPrefab", BuildMuseum());
            // LoadGame starts on the message LoadGame and runs its three commands in this order:
            // load the Museum scene, go to Museum state 1 (the prefab's State1), then open the
            // certificate.
            LoadGameBlock = AddBlock("LoadGame", "LoadGame",
                Command<LoadSceneCommand>().Set("data", Museum),
                Command<GoToNextLocationState>().Set("_sceneState", new SceneStateData { SceneType = SceneStateId.Museum, StateId = 1 }),
                Command<OpenCertificateCommand>());
        }

        /// <summary>A location scene: a SceneCL whose target holds its two states, the first by default.</summary>
        public static GameObject BuildMuseum()
        {
            var prefab = Host.MakePrefab(new GameObject("Museum", typeof(RectTransform)));
            var target = Child(prefab.transform, "Target");
            ((RectTransform)prefab.transform).sizeDelta = ((RectTransform)target.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            // Enumerable.Range(0, 2) gives ids 0 and 1, so State0 and State1 each carry a
            // SceneStateHolder whose data names the Museum and that id.
            var states = Enumerable.Range(0, 2).Select(id => Stretched(target.transform, $"State{id}", typeof(CanvasGroup))
                .AddComponent<SceneStateHolder>().Set("_sceneStateData", new SceneStateData { SceneType = SceneStateId.Museum, StateId = id }))
                .ToList();
            Clips(prefab, "MuseumLightsOn");
            // SceneCL gets Target, an animation speed of 10 and State0 as its default state.
            prefab.AddComponent<SceneCL>().Set("target", (RectTransform)target.transform).Set("animationSpeed", 10f)
                .Set("_defaultSceneState", states[0]);
            return prefab;
        }

        /// <summary>A command on the flowchart's object, for a block to list.</summary>
        public T Command<T>() where T : Command => Flowchart.gameObject.AddComponent<T>();

        /// <summary>A block of the main flowchart, started by a message when one is given.</summary>
        public Block AddBlock(string name, string message, params Command[] commands) =>
            Flowchart.gameObject.AddComponent<Block>().Set("blockName", name).Set("executeOnMessage", message ?? "")
                .Set("commandList", commands.ToList());
    }
}
