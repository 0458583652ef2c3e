/*
 * Builds the quiz widgets that minigame tests attach to prefabs: answer buttons with their frames
 * and line nodes, answer groups, chain line drawers and task popups. Each builder creates named
 * child objects and fills the component's private fields by name through chained Set calls. Tests
 * later find the pieces again through those same names. The press and continue helpers call the
 * button's pointer click handler directly, so a tap happens without an event system or screen
 * positions.
 */
using System.Linq;
using PrivaVex.Minigames.elbetia;
using PrivaVex.Minigames.elbetia.Hotkeys;
using PrivaVex.Minigames.elbetia.ProcessesProperties;
using PrivaVex.Minigames.QuizBase;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using static Example.MainScene;

namespace Game.Tests
{
    /// <summary>Quiz parts of a minigame prefab: answer buttons, groups, chain lines, popups.</summary>
    public static class Quiz
    {
        /// <summary>
        /// A text child is created with a TextMeshProUGUI and returned as its TMP_Text base.
        /// </summary>
        public static TMP_Text Text(Transform parent, string name) => Child(parent, name, typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();

        /// <summary>An answer button on an object, with its frame, text, line nodes and correction marks.</summary>
        public static AnswerButton AnswerOn(GameObject go)
        {
            ((RectTransform)go.transform).sizeDelta = new Vector2(200, 60);
            // The 200 by 60 size gives the rect a real extent. The left and right nodes used for
            // chain lines sit inside that rect.
            var t = go.transform;
            // The order is Frame, Right, Wrong, which matches images[0], [1] and [2] below.
            var images = new[] { "Frame", "Right", "Wrong" }.Select(n => Child(t, n, typeof(Image)).GetComponent<Image>()).ToArray();
            // The Image is added before the Button. The same Image later serves as the button's
            // back image.
            var button = go.AddComponent<Image>().gameObject.AddComponent<Button>();
            return go.AddComponent<AnswerButton>().Set("_buttonBackImage", go.GetComponent<Image>()).Set("_button", button)
                .Set("_frame", images[0]).Set("_rightImage", images[1]).Set("_wrongImage", images[2]).Set("_hidedColor", Color.clear)
                .Set("_buttonText", Text(t, "Text")).Set("_leftNode", Child(t, "LeftNode").transform).Set("_rightNode", Child(t, "RightNode").transform);
        }

        /// <summary>
        /// Prefabs made through the host can be instantiated by the minigame code. The bubble
        /// option gives the answer a floating motion with speeds from 100 to 120 and a sideways
        /// delta from 5 to 10.
        /// </summary>
        public static AnswerButton AnswerPrefab(bool bubble = false)
        {
            var answer = AnswerOn(Host.MakePrefab(new GameObject("Answer", typeof(RectTransform))));
            if (bubble)
                answer.gameObject.AddComponent<BubbleMovement>().Set("_minSpeed", 100f).Set("_maxSpeed", 120f)
                    .Set("_minHorizontalDelta", 5f).Set("_maxHorizontalDelta", 10f);
            return answer;
        }

        /// <summary>
        /// Unlike the prefab, this answer is placed directly in the scene at the given anchored
        /// position, and its label is set to the text that also names its object.
        /// </summary>
        public static AnswerButton Answer(Transform parent, string text, Vector2 position)
        {
            var go = Child(parent, text);
            ((RectTransform)go.transform).anchoredPosition = position;
            var answer = AnswerOn(go);
            answer.Get<TMP_Text>("_buttonText").text = text;
            return answer;
        }

        /// <summary>
        /// Each group holds a title, a container for its answers and its own answer prefab, so each
        /// group created from this prefab makes its own buttons.
        /// </summary>
        public static AnswerGroupHolder GroupPrefab()
        {
            var prefab = Host.MakePrefab(new GameObject("Group", typeof(RectTransform)));
            return prefab.AddComponent<AnswerGroupHolder>().Set("_groupTitle", Text(prefab.transform, "Title"))
                .Set("_container", Child(prefab.transform, "Answers").transform).Set("_answerButtonPrefab", AnswerPrefab());
        }

        /// <summary>
        /// The images are taken in the order Circle, Mask, Right, Wrong, matching indices 0 to 3.
        /// The line renderer is added to the prefab root, which is where the tests read line
        /// colours from.
        /// </summary>
        public static LineChainDrawer LinePrefab()
        {
            var prefab = Host.MakePrefab(new GameObject("Line", typeof(RectTransform)));
            var images = new[] { "Circle", "Mask", "Right", "Wrong" }.Select(n => Child(prefab.transform, n, typeof(Image)).GetComponent<Image>()).ToArray();
            return prefab.AddComponent<LineChainDrawer>().Set("_lineRenderer", prefab.AddComponent<UILineRenderer>())
                .Set("_selfRectTransform", (RectTransform)prefab.transform)
                .Set("_circleImage", images[0]).Set("_maskImage", images[1]).Set("_rightImage", images[2]).Set("_wrongImage", images[3]);
        }

        /// <summary>
        /// The clips are named after the open and close states, so tests can check which one is
        /// playing.
        /// </summary>
        public static PopupTaskWindow Popup(Transform parent, string name)
        {
            var go = Child(parent, name);
            return go.AddComponent<PopupTaskWindow>().Set("_animation", Clips(go, "PopupPanelOpen", "PopupPanelClose"))
                .Set("_continueButton", Button(go.transform, "Continue")).Set("_title", Text(go.transform, "Title")).Set("_task", Text(go.transform, "Task"));
        }

        /// <summary>
        /// A default PointerEventData counts as a left click. A button that is inactive or not
        /// interactable ignores it, so pressing a disabled answer does nothing.
        /// </summary>
        public static void Press(AnswerButton answer) => answer.Get<Button>("_button").OnPointerClick(new PointerEventData(null));

        /// <summary>
        /// Uses the same direct click as Press, applied to the popup's continue button.
        /// </summary>
        public static void Continue(PopupTaskWindow popup) => popup.Get<Button>("_continueButton").OnPointerClick(new PointerEventData(null));

        public static string Task(PopupTaskWindow popup) => popup.Get<TMP_Text>("_task").text;
    }
}
