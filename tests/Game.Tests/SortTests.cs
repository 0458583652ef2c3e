/*
 * Tests a sorting minigame in which numbered pieces are dragged into two rows of target slots and
 * then checked. The constructor builds two stacked target zones, six spawn points in a line, a
 * piece prefab, and data that maps six piece labels and four target slot ids. The tests drag
 * pieces by their number into a zone, read back which number each target holds, and click the
 * check button. They cover a win, a layout with no check button, and failed checks that clear a
 * row, hint wrong pieces and finally replay the correct layout.
 */
using System.Collections.Generic;
using System.Linq;
using PrivaVex.Minigames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Example.MainScene;
using static Game.Tests.DragDrop;

namespace Game.Tests
{
    /// <summary>Two rows of two targets; pieces numbered 1, 1, 2, 2, 2 and one without a number (0).</summary>
    public class SortTests : GameTest
    {
        /// <summary>
        /// Rebuilt for each test. One test sets the check button to null before loading, which
        /// affects only that test.
        /// </summary>
        private readonly MinigamePrefab<SortMinigame, SortMinigameData> _minigame;

        public SortTests()
        {
            _minigame = new MinigamePrefab<SortMinigame, SortMinigameData>("Sort");
            var main = _minigame.Main;
            // Zone1 sits at y 200 and Zone2 at y 0, each 800 by 150, so the two drop areas do not
            // overlap.
            var zones = new[] { 200, 0 }.Select((y, i) =>
            {
                var zone = Child(main, $"Zone{i + 1}");
                ((RectTransform)zone.transform).anchoredPosition = new Vector2(0, y);
                ((RectTransform)zone.transform).sizeDelta = new Vector2(800, 150);
                return zone.AddComponent<SortMinigameTargetZone>().Set("manager", _minigame.Game);
            }).ToArray();
            var target = Host.MakePrefab(new GameObject("SortTarget", typeof(RectTransform)));
            TargetOn<SortMinigameTarget>(target);
            // Six spawns along y -300 at x -800, -400, 0, 400, 800 and 1200, one per piece label.
            var spawns = Enumerable.Range(0, 6).Select(i => (DragDropSpawn)Spawn<SortMinigameSpawn>(main, $"Spawn{i}", new Vector2(-800 + 400 * i, -300))).ToList();
            // The empty label is the piece the tests look up as number 0. Target ids 0, 0, 1, 1
            // give four slots, two per row.
            _minigame.Data.Set("piecePrefab", Piece<SortMinigameSlot>("Number")).Set("targetSlotPrefab", target)
                .Set("_rightOutlineColor", Color.green).Set("_wrongOutlineColor", Color.red)
                .Set("puzzleBasePieces", new[] { "1", "1", "2", "2", "", "2" }.Select(text => new DragDropData.PuzzleBasePieceData { pieceText = text }).ToList())
                .Set("puzzleBaseTargetSlots", new[] { 0, 0, 1, 1 }.Select(id => new DragDropData.PuzzleBaseTargetSlotData { id = id }).ToList());
            _minigame.Game.Set("_sortData", _minigame.Data).Set("checkCorrectionButton", Button(main, "Check"))
                .Set("_spawnZone", Child(main, "SpawnZone").AddComponent<SortMinigameSpawnZone>())
                .Set("targetsParent", Child(zones[0].transform, "Row").transform).Set("secondTargetParent", Child(zones[1].transform, "Row").transform)
                .Set("firstTargetZone", zones[0]).Set("secondTargetZone", zones[1])
                .Set("spawns", spawns).Set("draggingPieceParent", Child(main, "Dragging").transform);
        }

        /// <summary>
        /// Picks the n-th piece with that slot id, in the game's piece order. For example,
        /// Piece(game, 2, 1) is the second piece numbered 2.
        /// </summary>
        private static DragDropSlot Piece(SortMinigame game, int number, int which = 0) => game._pieces.Where(p => p.slotId == number).ElementAt(which);
        private static Transform Zone(SortMinigame game, int row) => game.transform.Find($"MainParent/Zone{row}");
        private static DragDropTarget[] Row(SortMinigame game, int row) => Zone(game, row).Find("Row").GetComponentsInChildren<DragDropTarget>();
        private static Button Check(SortMinigame game) => game.transform.Find("MainParent/Check").GetComponent<Button>();
        /// <summary>
        /// -1 marks an empty target. For example, [1, -1] means the first target holds a 1 and the
        /// second is free.
        /// </summary>
        private static int[] Numbers(SortMinigame game, int row) => Row(game, row).Select(t => t.InsertedPiece == null ? -1 : t.InsertedPiece.slotId).ToArray();

        [Fact]
        public void EachRowFilledWithOneAndTwoWinsTheGame()
        {
            var scene = Boot();
            var game = _minigame.Load(scene, startCommand: false);
            Assert.Equal(2, Row(game, 1).Length);
            Assert.Equal(2, Row(game, 2).Length);
            Drag(Piece(game, 1), Zone(game, 1));
            // A drop into a zone fills that row's first free target.
            Assert.Equal(new[] { 1, -1 }, Numbers(game, 1));
            Drag(Piece(game, 2), Zone(game, 1));
            Assert.False(Check(game).interactable);
            Drag(Piece(game, 2, 1), Zone(game, 2));
            // The check button is enabled once three pieces are placed. The fourth goes in before
            // the click.
            Assert.True(Check(game).interactable);
            Drag(Piece(game, 1, 1), Zone(game, 2));
            // Row 2 reads [2, 1] because targets fill in drop order. The win shows that the order
            // within a row does not matter.
            Assert.Equal(new[] { 2, 1 }, Numbers(game, 2));

            Click(Check(game));
            Wins(game);
        }

        [Fact]
        public void WithoutACheckButtonPiecesStillGoIntoTheRows()
        {
            _minigame.Game.Set("checkCorrectionButton", (Button)null);
            var scene = Boot();
            var game = _minigame.Load(scene, startCommand: false);
            Drag(Piece(game, 1), Zone(game, 1));
            Assert.Equal(new[] { 1, -1 }, Numbers(game, 1));
            // With no check button assigned, dragging still places pieces and logs no errors.
            Assert.Empty(Errors());
        }

        [Fact]
        public void ASecondRowWithoutItsOneFailsAZeroInTheFirstRowIsHintedAndTheLastAttemptReplaysBothRows()
        {
            var scene = Boot();
            var game = _minigame.Load(scene, startCommand: false);
            Drag(Piece(game, 1), Zone(game, 1));
            Drag(Piece(game, 2), Zone(game, 1));
            Drag(Piece(game, 2, 1), Zone(game, 2));
            Drag(Piece(game, 2, 2), Zone(game, 2));
            // Row 2 holds two 2s and no 1, which makes the check fail.
            Assert.Equal(new[] { 2, 2 }, Numbers(game, 2));
            CheckFails(game, Check(game));
            // After the failed check, row 1 is emptied even though it held a 1 and a 2.
            Assert.Equal(new[] { -1, -1 }, Numbers(game, 1));

            Drag(Piece(game, 0), Zone(game, 1));
            Drag(Piece(game, 2), Zone(game, 1));
            // The piece without a number gets the wrong outline and the 2 gets the right one,
            // which hints which piece to replace.
            Assert.Equal(new[] { Color.red, Color.green }, Row(game, 1).Select(t => t.transform.Find("Outline").GetComponent<Image>().color));
            Drag(Piece(game, 2, 1), Zone(game, 2));
            CheckFailsAndReplays(Check(game));
            Assert.Equal(new[] { 1, 2 }, Numbers(game, 1));
            Assert.Equal(new[] { 1, 2 }, Numbers(game, 2));
            // On the last attempt both rows are replayed as [1, 2]. Each target and its piece
            // refer to each other, so the pieces are really seated, not just drawn there.
            Assert.All(Row(game, 1).Concat(Row(game, 2)), t => Assert.Same(t, t.InsertedPiece._insertedTargetSlot));
        }
    }
}
