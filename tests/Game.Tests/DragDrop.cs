using System.Linq;
using PrivaVex.Minigames;
using Xunit;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Example.MainScene;

namespace Game.Tests
{
    /// <summary>Drag-and-drop parts of a minigame prefab, and a player's drag.</summary>
    public static class DragDrop
    {
        private static GameObject Placed(Transform parent, string name, Vector2 position)
        {
            var go = Child(parent, name);
            ((RectTransform)go.transform).anchoredPosition = position;
            return go;
        }

        public static T Target<T>(Transform parent, string name, Vector2 position) where T : DragDropTarget =>
            TargetOn<T>(Placed(parent, name, position));

        /// <summary>A target on an object: its piece parent, outline and right / wrong marks.</summary>
        public static T TargetOn<T>(GameObject go) where T : DragDropTarget
        {
            var images = new[] { "Outline", "Right", "Wrong" }.Select(n => Child(go.transform, n, typeof(Image)).GetComponent<Image>()).ToArray();
            return go.AddComponent<T>().Set("pieceParent", Child(go.transform, "Pieces").transform)
                .Set("_outline", images[0]).Set("_rightImage", images[1]).Set("_wrongImage", images[2]);
        }

        public static T Spawn<T>(Transform parent, string name, Vector2 position) where T : DragDropSpawn
        {
            var go = Placed(parent, name, position);
            return go.AddComponent<T>().Set("pieceParent", Child(go.transform, "Pieces").transform);
        }

        /// <summary>A piece prefab with an image and a text, as the slot classes look them up.</summary>
        public static GameObject Piece<T>(string name) where T : DragDropSlot
        {
            var prefab = Host.MakePrefab(new GameObject(name, typeof(RectTransform)));
            ((RectTransform)prefab.transform).sizeDelta = new Vector2(80, 80);
            var piece = prefab.AddComponent<T>();
            piece.Set("objImage", Child(prefab.transform, "Image", typeof(Image)).GetComponent<Image>())
                .Set("objText", Child(prefab.transform, "Text", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
            return prefab;
        }

        private static PointerEventData Pointer(Vector3 at) => new PointerEventData(null) { position = at };

        /// <summary>Presses on the piece, drags it over the target (or a drop zone) and lets it go there.</summary>
        public static void Drag(DragDropSlot piece, Component target)
        {
            var from = piece.transform.position;
            var to = target.transform.position;
            Input.SetMouse(from, true);
            piece.OnPointerEnter(Pointer(from));
            piece.OnPointerDown(Pointer(from));
            piece.OnBeginDrag(Pointer(from));
            Host.Step();
            Input.SetMouse(to, true);
            piece.OnDrag(Pointer(to));
            Host.Step(3);
            piece.OnEndDrag(Pointer(to));
            piece.OnPointerUp(Pointer(to));
            Input.SetMouse(to, false);
            Host.Run(0.6f);
        }

        /// <summary>A wrong check: the error block runs and every piece is back at its spawn.</summary>
        public static void CheckFails(DragDropManager game, Button check)
        {
            check.OnPointerClick(new PointerEventData(null));
            Host.Run(2);
            Assert.Equal(new[] { "StartMgBlock", "ErrorInMgBlock" }, Mark.Marks);
            Assert.All(game._pieces, p => Assert.Same(p._initialSpawnSlot.transform, p.transform.parent));
        }

        /// <summary>A wrong check at the last attempt: the fail block, the right answers put in place, the end.</summary>
        public static void CheckFailsAndReplays(Button check)
        {
            check.OnPointerClick(new PointerEventData(null));
            Assert.True(Host.RunUntil(() => Mark.Marks.Contains("CompleteMgBlock"), 10));
            Assert.Equal(new[] { "StartMgBlock", "ErrorInMgBlock", "FailMgBlock", "CompleteMgBlock" }, Mark.Marks);
        }
    }
}
