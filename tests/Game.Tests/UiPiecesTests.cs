/*
 * Tests two UI pieces of the drag-and-drop minigame inside a booted scene. The first is the info
 * drop target, which shows either a text label or an icon and hands back the piece inserted into
 * it. The second is the cutout mask, whose rendering material uses a different stencil comparison
 * from its base material.
 */
using PrivaVex.Minigames;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Xunit;
using static Example.MainScene;

namespace Game.Tests
{
    public class UiPiecesTests : GameTest
    {
        [Fact]
        public void InfoDropTargetShowsTextOrImageAndReleasesItsPiece()
        {
            var minigame = new MinigamePrefab<DragDropManager, DragDropData>("Info");
            var target = DragDrop.Target<UIInfoDropTarget>(minigame.Main, "Info", Vector2.zero);
            target.Set("_targetText", Quiz.Text(target.transform, "Label")).Set("_targetImage", Child(target.transform, "Icon", typeof(Image)).GetComponent<Image>());
            Child(minigame.Main, "Piece").AddComponent<UIReplacmentDragAndDropSlot>();
            var scene = Boot();
            var game = minigame.Load(scene, startCommand: false);
            var info = game.GetComponentInChildren<UIInfoDropTarget>();
            var piece = game.GetComponentInChildren<UIReplacmentDragAndDropSlot>();
            // The minigame is loaded with startCommand false, so the target is initialised here
            // with index 0 and the prefab's data.
            info.Init(0, minigame.Data, game);

            info.SetUpTextInfo("Processor");
            Assert.Equal("Processor", info.transform.Find("Label").GetComponent<TMP_Text>().text);
            Assert.False(info.transform.Find("Icon").gameObject.activeSelf);
            var icon = new Sprite();
            // Setting an image hides the label, the reverse of SetUpTextInfo, which hid the icon.
            info.SetUpImage(icon);
            Assert.Same(icon, info.transform.Find("Icon").GetComponent<Image>().sprite);
            Assert.False(info.transform.Find("Label").gameObject.activeSelf);

            // With nothing inserted, ReleaseTarget returns null.
            Assert.Null(info.ReleaseTarget());
            // The piece is linked to the target before insertion, so the release can be seen
            // clearing the link on the piece's side as well.
            piece._insertedTargetSlot = info;
            info.OnItemInsertion(piece);
            Assert.Same(piece, info.ReleaseTarget());
            Assert.False(info.HasPieceInserted);
            Assert.Null(info.InsertedPiece);
            Assert.Null(piece._insertedTargetSlot);
        }

        [Fact]
        public void CutoutMaskDrawsOnlyWhereTheStencilDiffers()
        {
            var mask = Child(new GameObject("Canvas", typeof(RectTransform)).transform, "Mask", typeof(CutoutMaskUI)).GetComponent<CutoutMaskUI>();
            // Only the material used for rendering gets the NotEqual comparison; the base
            // material's _StencilComp stays 0, as the next assertion checks.
            var rendered = mask.materialForRendering;
            Assert.Equal((int)CompareFunction.NotEqual, rendered.GetInt("_StencilComp"));
            Assert.Equal(0, mask.material.GetInt("_StencilComp"));
        }
    }
}
