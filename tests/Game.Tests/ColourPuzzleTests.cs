/*
 * Builds a colour-matching minigame prefab and plays it through drags and clicks. A shared block
 * mixes in the colour of each piece dropped on a target. The check button becomes usable once both
 * targets hold a piece. One test wins on the first check. The other plays the tutorial, fails a
 * check so the pieces go back to their spawns, sees a hint outline, and then fails the last
 * attempt so the right answer is replayed.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using PrivaVex.Data;
using PrivaVex.Minigames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Example.MainScene;
using static Game.Tests.DragDrop;

namespace Game.Tests
{
    public class ColourPuzzleTests : GameTest
    {
        /// <summary>
        /// A fresh prefab is built per test by the constructor, so the tutorial stage added in one
        /// test does not reach the other.
        /// </summary>
        private readonly MinigamePrefab<CoreMinigame, CoreMinigameData> _minigame;

        public ColourPuzzleTests()
        {
            _minigame = new MinigamePrefab<CoreMinigame, CoreMinigameData>("Colours");
            var main = _minigame.Main;
            var block = Child(main, "ColouredBlock", typeof(Image)).AddComponent<CoreMinigameColoredBlock>();
            // The block starts black and mixes each new colour in at weight 0.5; the two expected
            // colours below follow from that.
            block.Set("_imageToColor", block.GetComponent<Image>()).Set("_defaultColor", Color.black).blendWeight = 0.5f;
            // Targets sit at x = -200 and 200, both at y = 200, with ids 0 and 1 matching the
            // piece ids, and both recolour the same block.
            var targets = Enumerable.Range(0, 2).Select(i => (DragDropTarget)Target<CoreMinigameTarget>(main, $"Target{i}", new Vector2(-200 + 400 * i, 200))
                .Set("coreTargetId", i).Set("coreImageToColor", block)).ToList();
            var spawns = Enumerable.Range(0, 2).Select(i => (DragDropSpawn)Spawn<CoreMinigameSpawn>(main, $"Spawn{i}", new Vector2(-200 + 400 * i, -200))).ToList();
            var piece = Piece<CoreMinigameSlot>("ColourPiece");
            piece.GetComponent<CoreMinigameSlot>().Set("bgImageToColor", Child(piece.transform, "Back", typeof(Image)).GetComponent<Image>());
            _minigame.Data.Set("piecePrefab", piece).Set("_rightOutlineColor", Color.green).Set("_wrongOutlineColor", Color.red)
                .Set("puzzleBasePieces", new List<DragDropData.PuzzleBasePieceData>
                {
                    new DragDropData.PuzzleBasePieceData { id = 0, pieceText = "Red", color = Color.red },
                    new DragDropData.PuzzleBasePieceData { id = 1, pieceText = "Blue", color = Color.blue },
                })
                .Set("puzzleBaseTargetSlots", new List<DragDropData.PuzzleBaseTargetSlotData> { new DragDropData.PuzzleBaseTargetSlotData { id = 0 }, new DragDropData.PuzzleBaseTargetSlotData { id = 1 } });
            _minigame.Game.Set("_coreMinigameData", _minigame.Data).Set("checkCorrectionButton", Button(main, "Check"))
                .Set("spawns", spawns).Set("_targets", targets).Set("draggingPieceParent", Child(main, "Dragging").transform);
        }

        /// <summary>
        /// Single throws if no piece or more than one piece has the id, so a duplicated piece fails
        /// the test here.
        /// </summary>
        private static DragDropSlot Piece(CoreMinigame game, int id) => game._pieces.Single(p => p.slotId == id);
        /// <summary>
        /// Targets, the check button and the block are found by path under MainParent.
        /// </summary>
        private static DragDropTarget Target(CoreMinigame game, int i) => game.transform.Find($"MainParent/Target{i}").GetComponent<DragDropTarget>();
        private static Button Check(CoreMinigame game) => game.transform.Find("MainParent/Check").GetComponent<Button>();
        private static Color Block(CoreMinigame game) => game.transform.Find("MainParent/ColouredBlock").GetComponent<Image>().color;

        [Fact]
        public void MatchingColoursInTheirTargetsWinsTheGame()
        {
            var scene = Boot();
            var game = _minigame.Load(scene, startCommand: false);
            // A descending string sort puts "Red" before "Blue", so the assertion does not depend
            // on the order the pieces spawn in.
            Assert.Equal(new[] { "Red", "Blue" }, game._pieces.Select(p => ((CoreMinigameSlot)p).objText.text).OrderByDescending(t => t));

            Drag(Piece(game, 0), Target(game, 0));
            Assert.Same(Piece(game, 0), Target(game, 0).InsertedPiece);
            Assert.False(Check(game).interactable);
            // Red mixed at 0.5 gives (1, 0.5, 0.5).
            Assert.Equal(new Color(1, 0.5f, 0.5f), Block(game));
            Drag(Piece(game, 1), Target(game, 1));
            // That colour averaged with blue (0, 0, 1) gives (0.5, 0.25, 0.75): each channel is
            // halfway between the earlier colour and the new one.
            Assert.Equal(new Color(0.5f, 0.25f, 0.75f), Block(game));
            Assert.True(Check(game).interactable);

            Click(Check(game));
            Wins(game);
            Assert.Contains("CompleteMgBlock", Mark.Marks);
        }

        [Fact]
        public void StartedAgainByTheCommandAndTheTutorialWrongColoursGoBackThenHintOutlinesAndTheLastAttemptReplaysTheAnswer()
        {
            // One tutorial stage makes the minigame show the blocker first; it must be clicked
            // away before any drag.
            _minigame.Data._minigameTutorialStagesList.Add(new MinigameTutorialStages(new List<MinigameTutorial> { new MinigameTutorial { ruleText = "Drag", sendMinigameMessage = "" } }));
            var scene = Boot();
            var game = _minigame.Load(scene);
            Host.Run(1.6f);
            Click(scene.Objects["Blocker"].GetComponent<Button>());
            Host.Run(1);
            Assert.False(scene.Objects["Blocker"].activeSelf);
            Assert.Equal(2, game._pieces.Count);
            Assert.Equal(2, game.GetComponentsInChildren<CoreMinigameSlot>().Length);
            Drag(Piece(game, 0), Target(game, 1));
            Drag(Piece(game, 1), Target(game, 0));
            // Swapping the two pieces is wrong, so the check sends them back to their spawns and
            // the block returns to its black default.
            CheckFails(game, Check(game));
            Assert.Null(Target(game, 1).InsertedPiece);
            Assert.Equal(Color.black, Block(game));

            Drag(Piece(game, 0), Target(game, 1));
            // After a failed check, a wrong piece in a target shows the red outline as a hint.
            Assert.Equal(Color.red, Target(game, 1).transform.Find("Outline").GetComponent<Image>().color);
            Drag(Piece(game, 1), Target(game, 0));
            // This is the last attempt, so the failed check ends by placing each piece in its
            // matching target and then completing.
            CheckFailsAndReplays(Check(game));
            Assert.Same(Piece(game, 0), Target(game, 0).InsertedPiece);
            Assert.Same(Piece(game, 1), Target(game, 1).InsertedPiece);
            Wins(game);
            Assert.True(Host.RunUntil(() => Mark.Marks.Contains("Play ended")));
        }
    }
}
