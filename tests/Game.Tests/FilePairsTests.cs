/*
 * Tests the file-pairing minigame. The constructor builds a prefab with four small targets linked
 * in pairs and five spawns, the last one for the single big piece. It sets the data to pieces with
 * ids 0, 0, 2, 2 and 4. Each test boots the main scene, loads the minigame without its start
 * command, moves pieces with Drag, and inspects the targets, the check button and the outcome. The
 * helpers find pieces by slotId and find targets and the check button by path under MainParent, so
 * they depend on the names given in the constructor.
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
    /// <summary>Two pairs of small targets; pieces 0, 0, 2, 2 are small, piece 4 is big.</summary>
    public class FilePairsTests : GameTest
    {
        /// <summary>
        /// xUnit constructs the class once per fact, so each test gets a fresh prefab, and settings
        /// changed in one test do not carry into another.
        /// </summary>
        private readonly MinigamePrefab<FileSystemMinigame, FileSystemData> _minigame;

        public FilePairsTests()
        {
            _minigame = new MinigamePrefab<FileSystemMinigame, FileSystemData>("Files");
            var main = _minigame.Main;
            // Targets sit 400 units apart from x = -600, so Target0 to Target3 are at -600, -200,
            // 200 and 600 on y = 200, and every one is a small target.
            var targets = Enumerable.Range(0, 4).Select(i => Target<FileSystemTarget>(main, $"Target{i}", new Vector2(-600 + 400 * i, 200))
                .Set("smallTarget", true)).ToList();
            // i ^ 1 flips the lowest bit, which pairs target 0 with 1 and target 2 with 3 in both
            // directions; these links decide which placements count as matching pairs.
            for (int i = 0; i < 4; i++) targets[i].pairTarget = targets[i ^ 1];
            // Five spawns run from x = -800 to 800 on y = -200, and only Spawn4 is big, to match
            // the fifth piece id, 4, which uses the Folder prefab.
            var spawns = Enumerable.Range(0, 5).Select(i => (DragDropSpawn)Spawn<FileSystemSpawn>(main, $"Spawn{i}", new Vector2(-800 + 400 * i, -200))
                .Set("isBig", i == 4)).ToList();
            var small = Piece<FileSystemSlot>("File");
            // Only the File prefab is a small slot and the Folder prefab keeps its default, so
            // piece 4 is refused by the small targets in the second test.
            small.GetComponent<FileSystemSlot>().smallSlot = true;
            _minigame.Data.Set("piecePrefab", small).Set("pieceBigPrefab", Piece<FileSystemSlot>("Folder"))
                .Set("_rightOutlineColor", Color.green).Set("_wrongOutlineColor", Color.red)
                .Set("puzzleBasePieces", new[] { 0, 0, 2, 2, 4 }.Select(id => new DragDropData.PuzzleBasePieceData { id = id }).ToList())
                .Set("puzzleBaseTargetSlots", Enumerable.Range(0, 4).Select(id => new DragDropData.PuzzleBaseTargetSlotData { id = id }).ToList());
            _minigame.Game.Set("_fileSystemData", _minigame.Data).Set("checkCorrectionButton", Button(main, "Check"))
                .Set("spawns", spawns).Set("_targets", targets.Cast<DragDropTarget>().ToList()).Set("draggingPieceParent", Child(main, "Dragging").transform);
        }

        /// <summary>
        /// Order follows game._pieces, so [0] and [1] are the first and second live piece with that
        /// slotId.
        /// </summary>
        private static DragDropSlot[] Pieces(FileSystemMinigame game, int id) => game._pieces.Where(p => p.slotId == id).ToArray();
        private static FileSystemTarget Target(FileSystemMinigame game, int i) => game.transform.Find($"MainParent/Target{i}").GetComponent<FileSystemTarget>();
        private static Button Check(FileSystemMinigame game) => game.transform.Find("MainParent/Check").GetComponent<Button>();

        [Fact]
        public void PairsOfTheSameFileWinTheGame()
        {
            var scene = Boot();
            var game = _minigame.Load(scene, startCommand: false);
            Assert.Equal(new[] { "0", "0", "2", "2", "4" }, game._pieces.Select(p => ((FileSystemSlot)p).objText.text));
            Drag(Pieces(game, 0)[0], Target(game, 0));
            Drag(Pieces(game, 0)[1], Target(game, 1));
            Drag(Pieces(game, 2)[0], Target(game, 2));
            // With three of the four targets filled, the check button stays disabled; the fourth
            // drag enables it.
            Assert.False(Check(game).interactable);
            Drag(Pieces(game, 2)[1], Target(game, 3));
            Assert.True(Check(game).interactable);

            Click(Check(game));
            Wins(game);
        }

        [Fact]
        public void ABigPieceGoesBackMixedPairsFailAreHintedAndTheLastAttemptReplaysThePairs()
        {
            var scene = Boot();
            var game = _minigame.Load(scene, startCommand: false);
            var big = Pieces(game, 4)[0];
            Drag(big, Target(game, 0));
            Assert.Null(Target(game, 0).InsertedPiece);
            Assert.Same(big._initialSpawnSlot.transform, big.transform.parent);

            // Trace: i = 0..3 gives ids 0, 2, 0, 2 and indices 0, 0, 1, 1, so each pair of targets
            // holds one 0 and one 2, which makes the check fail.
            for (int i = 0; i < 4; i++) Drag(Pieces(game, i % 2 * 2)[i / 2], Target(game, i));
            CheckFails(game, Check(game));

            Drag(Pieces(game, 0)[0], Target(game, 0));
            Drag(Pieces(game, 2)[0], Target(game, 1));
            // Target 1 holds id 2 while its pair target holds id 0, and its outline shows the
            // configured wrong colour.
            Assert.Equal(Color.red, Target(game, 1).transform.Find("Outline").GetComponent<Image>().color);
            Drag(Pieces(game, 0)[1], Target(game, 2));
            Drag(Pieces(game, 2)[1], Target(game, 3));
            // This arrangement is still mixed in both pairs, and after the failing check the
            // pieces end up as 0, 0, 2, 2, as the next assertion reads back.
            CheckFailsAndReplays(Check(game));
            Assert.Equal(new[] { 0, 0, 2, 2 }, Enumerable.Range(0, 4).Select(i => Target(game, i).InsertedPiece.slotId));
        }
    }
}
