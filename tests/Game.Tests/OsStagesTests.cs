/*
 * Tests a drag-and-drop minigame in which three stage pieces must each land on the target with the
 * same id. The constructor places three targets in a top row and three spawns in a bottom row. It
 * sets the piece data and wires the Check button, spawns, targets and drag parent. Tests drag
 * pieces with the DragDrop helpers, then read Check's state, target outline colours and the
 * inserted pieces. A second spawn and slot type is checked against the same data.
 */
using System.Collections.Generic;
using System.Linq;
using PrivaVex.Minigames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Example.MainScene;
using static Game.Tests.DragDrop;

namespace Game.Tests
{
    /// <summary>Three stages, each piece to the target of its own id.</summary>
    public class OsStagesTests : GameTest
    {
        private readonly MinigamePrefab<OsStagesMinigame, OsStagesMinigameData> _minigame;

        public OsStagesTests()
        {
            _minigame = new MinigamePrefab<OsStagesMinigame, OsStagesMinigameData>("Stages");
            var main = _minigame.Main;
            // Targets sit at x -400, 0 and 400 on y 200; spawns use the same x on y -200.
            var targets = Enumerable.Range(0, 3).Select(i => (DragDropTarget)Target<OsStagesMinigameTarget>(main, $"Target{i}", new Vector2(-400 + 400 * i, 200))).ToList();
            var spawns = Enumerable.Range(0, 3).Select(i => (DragDropSpawn)Spawn<OsStagesMinigameSpawn>(main, $"Spawn{i}", new Vector2(-400 + 400 * i, -200))).ToList();
            // Piece ids 0 to 2 follow the text order, and slot ids 0 to 2 are the targets, so
            // piece i belongs on target i.
            _minigame.Data.Set("piecePrefab", Piece<OsStagesMinigameSlot>("Stage")).Set("_rightOutlineColor", Color.green).Set("_wrongOutlineColor", Color.red)
                .Set("puzzleBasePieces", new[] { "Hardware", "System", "Application" }.Select((text, id) =>
                    new DragDropData.PuzzleBasePieceData { id = id, pieceText = text, color = Color.yellow, additionalColor = Color.blue }).ToList())
                .Set("puzzleBaseTargetSlots", Enumerable.Range(0, 3).Select(id => new DragDropData.PuzzleBaseTargetSlotData { id = id }).ToList());
            _minigame.Game.Set("checkCorrectionButton", Button(main, "Check"))
                .Set("spawns", spawns).Set("_targets", targets).Set("draggingPieceParent", Child(main, "Dragging").transform);
        }

        /// <summary>
        /// Looks up a spawned piece by its slot id in the game's own piece list.
        /// </summary>
        private static DragDropSlot Piece(OsStagesMinigame game, int id) => game._pieces.First(p => p.slotId == id);
        private static DragDropTarget Target(OsStagesMinigame game, int i) => game.transform.Find($"MainParent/Target{i}").GetComponent<DragDropTarget>();
        private static Button Check(OsStagesMinigame game) => game.transform.Find("MainParent/Check").GetComponent<Button>();

        [Fact]
        public void EachStageOnItsTargetWinsTheGame()
        {
            var scene = Boot();
            var game = _minigame.Load(scene, startCommand: false);
            var first = (OsStagesMinigameSlot)Piece(game, 0);
            Assert.Equal(("Hardware", Color.yellow, Color.blue), (first.objText.text, first.objImage.color, first.objText.color));
            for (int i = 0; i < 3; i++)
            {
                Drag(Piece(game, i), Target(game, i));
                // Check turns on only once the third piece is placed.
                Assert.Equal(i == 2, Check(game).interactable);
            }

            Assert.True(Check(game).interactable);
            Click(Check(game));
            Wins(game);
        }

        [Fact]
        public void WrongStagesGoBackThenHintOutlinesAndTheLastAttemptReplaysTheOrder()
        {
            var scene = Boot();
            var game = _minigame.Load(scene, startCommand: false);
            // Piece (i + 1) % 3 goes to target i: 1→0, 2→1, 0→2, so every piece is wrong and the
            // check fails.
            for (int i = 0; i < 3; i++) Drag(Piece(game, (i + 1) % 3), Target(game, i));
            CheckFails(game, Check(game));

            Drag(Piece(game, 0), Target(game, 0));
            // After a failure, a right placement shows a green outline and a wrong one red.
            Assert.Equal(Color.green, Target(game, 0).transform.Find("Outline").GetComponent<Image>().color);
            Drag(Piece(game, 2), Target(game, 1));
            Assert.Equal(Color.red, Target(game, 1).transform.Find("Outline").GetComponent<Image>().color);
            Drag(Piece(game, 1), Target(game, 2));
            // The second wrong check ends the game and replays the order, leaving each piece on
            // the target of its own id.
            CheckFailsAndReplays(Check(game));
            Assert.Equal(new[] { 0, 1, 2 }, Enumerable.Range(0, 3).Select(i => Target(game, i).InsertedPiece.slotId));
        }

        [Fact]
        public void AGameOfTheOtherStageSpawnsAndPiecesLoadsAndWins()
        {
            // A new spawn list on y -400 replaces the default one, and the piece prefab switches
            // to the other slot type.
            _minigame.Game.Set("spawns", Enumerable.Range(0, 3).Select(i => (DragDropSpawn)Spawn<OSStagesMinigameSpawn>(_minigame.Main, $"OtherSpawn{i}", new Vector2(-400 + 400 * i, -400))).ToList());
            _minigame.Data.Set("piecePrefab", Piece<OSStagesMinigameSlot>("OtherStage"));
            var scene = Boot();
            var game = _minigame.Load(scene, startCommand: false);
            var piece = (OSStagesMinigameSlot)Piece(game, 1);
            // This slot type puts the piece colour (yellow) on its text.
            Assert.Equal(("System", Color.yellow), (piece.objText.text, piece.objText.color));
            for (int i = 0; i < 3; i++) Drag(Piece(game, i), Target(game, i));
            Click(Check(game));
            Wins(game);
        }
    }
}
