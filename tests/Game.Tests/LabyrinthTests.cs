/*
 * Plays a small labyrinth minigame by building blocks of move commands and running them. The
 * constructor lays out a 3 by 2 grid of cells, a player prefab, a reorderable command list, a
 * rules window and the right route. The tests click direction buttons to add blocks, reorder them
 * by drag, change step counts and click Check. They then judge the outcome by the player's parent
 * cell, the error images on the blocks and the Mark labels of the Fungus blocks. One test wins;
 * the other fails four times with hints before the fifth attempt replays the route.
 */
using System.Collections.Generic;
using System.Linq;
using PrivaVex.Canvases;
using PrivaVex.Minigames.elbetia.Labyrinth;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;
using static Example.MainScene;
using CommandImage = PrivaVex.Minigames.elbetia.CommandImage;
using LabyrinthCellType = PrivaVex.Minigames.elbetia.Labyrinth.CellType;

namespace Game.Tests
{
    /// <summary>
    /// Three columns, two rows: start at (1,1), finish at (2,2), a wall under the start. The right
    /// route is Right, Down, Do.
    /// </summary>
    public class LabyrinthTests : GameTest
    {
        /// <summary>
        /// The prefab and data the tests load, built anew for each test.
        /// </summary>
        private readonly MinigamePrefab<LabyrinthManager, LabyrinthData> _minigame;

        public LabyrinthTests()
        {
            _minigame = new MinigamePrefab<LabyrinthManager, LabyrinthData>("Labyrinth");
            var main = _minigame.Main;
            var grid = Child(main, "Grid", typeof(GridLayoutGroup));
            ((RectTransform)grid.transform).sizeDelta = new Vector2(300, 200);
            // 300 by 200 cut into 100 by 100 cells gives three columns and two rows. Cell0 is the
            // top-left cell and Cell4 the middle of the bottom row, so Right then Down leads from
            // start to finish.
            grid.GetComponent<GridLayoutGroup>().cellSize = new Vector2(100, 100);
            // Each of the six cells gets a wall collider on layer 8 along its bottom edge (y -50,
            // 100 wide). Only cell 0 has WallEnabled, which blocks a Down move from the start.
            for (int i = 0; i < 6; i++)
            {
                var cell = Child(grid.transform, $"Cell{i}", typeof(Image));
                var wall = Child(cell.transform, "Wall", typeof(BoxCollider2D));
                wall.layer = 8;
                wall.transform.localPosition = new Vector3(0, -50);
                wall.GetComponent<BoxCollider2D>().size = new Vector2(100, 10);
                cell.AddComponent<LabyrinthCell>().Set("_type", i == 0 ? LabyrinthCellType.Start : i == 4 ? LabyrinthCellType.Finish : LabyrinthCellType.Default)
                    .Set("eventImage", Child(cell.transform, "Event", typeof(Image)).GetComponent<Image>())
                    .Set("walls", new List<LabyrinthCell.WallData> { new LabyrinthCell.WallData { Wall = wall, WallEnabled = i == 0 } });
            }

            // The player's 20 by 20 collider starts disabled; the cell it stands in is read from
            // its parent transform.
            var player = Host.MakePrefab(new GameObject("Player", typeof(RectTransform), typeof(Image), typeof(BoxCollider2D)));
            player.GetComponent<BoxCollider2D>().size = new Vector2(20, 20);
            player.GetComponent<BoxCollider2D>().enabled = false;
            player.AddComponent<LabyrinthPlayer>().Set("playerImage", player.GetComponent<Image>()).Set("_collider", player.GetComponent<BoxCollider2D>())
                .Set("tempPlayerIconPrefab", Host.MakePrefab(new GameObject("PlayerIcon", typeof(RectTransform), typeof(Image))));

            var list = Child(main, "List", typeof(ReorderableList));
            var content = Child(list.transform, "Content", typeof(GridLayoutGroup));
            ((RectTransform)content.transform).sizeDelta = new Vector2(1000, 100);
            var scroll = Child(main, "Scroll", typeof(ScrollRect), typeof(ScrollSnap));
            var rules = Child(main, "RulesWindow");
            rules.AddComponent<LabyrinthRulesWindow>().Set("_mainParentAnimation", main.GetComponent<Animation>()).Set("_closeButton", Button(rules.transform, "Close"));

            // The right route: Right, Down, Do, each with one step. A run must match it to win.
            _minigame.Data.Set("RightCommands", new[] { Direction.Right, Direction.Down, Direction.Do }
                .Select(d => new LabyrinthCodeElement.MoveData { dir = d, stepsAmount = 1 }).ToList());
            // The direction buttons are found under MainParent by name, and the tests click them
            // by these names.
            _minigame.Game.Set("_grid", grid.GetComponent<GridLayoutGroup>()).Set("_playerPrefab", player.GetComponent<LabyrinthPlayer>())
                .Set("directionButtons", new[] { "Up", "Right", "Down", "Left", "Do" }.Select(n => Button(main, n)).ToList())
                .Set("checkButton", Button(main, "Check")).Set("_codeElementPrefab", ElementPrefab())
                .Set("_codeElementParent", content.transform).Set("_reorderableList", list.GetComponent<ReorderableList>())
                .Set("_emptyCommand", Child(content.transform, "EmptyStart").transform).Set("_emptyEndCommand", Child(content.transform, "EmptyEnd").transform)
                .Set("_lineRenderer", Child(main, "Line", typeof(LineRenderer)).GetComponent<LineRenderer>())
                .Set("_prevPathLineRenderer", Child(main, "PrevLine", typeof(LineRenderer)).GetComponent<LineRenderer>())
                .Set("_scrollRect", scroll.GetComponent<ScrollRect>());
        }

        /// <summary>
        /// Builds the command block prefab: text, step counter with an Increase button, a Delete
        /// button, active and error images, and one hidden icon per direction.
        /// </summary>
        private static LabyrinthCodeElement ElementPrefab()
        {
            var prefab = Host.MakePrefab(new GameObject("Command", typeof(RectTransform), typeof(CanvasGroup)));
            var t = prefab.transform;
            var steps = Child(t, "Steps");
            var icons = new[] { Direction.Up, Direction.Right, Direction.Down, Direction.Left, Direction.Do }.Select(d =>
            {
                var icon = Child(t, $"Icon{d}");
                icon.SetActive(false);
                // Icons start inactive. In junior mode the block shows the icon of its direction
                // instead of the text.
                return icon.AddComponent<CommandImage>().Set("_direction", d);
            }).ToList();
            return prefab.AddComponent<LabyrinthCodeElement>().Set("_commandText", Child(t, "Text", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>())
                .Set("stepsText", Child(steps.transform, "StepsText", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>())
                .Set("increaseAmount", Button(steps.transform, "Increase")).Set("deleteButton", Button(t, "Delete"))
                .Set("_thisCanvasGroup", prefab.GetComponent<CanvasGroup>()).Set("_commandImages", icons)
                .Set("_activeImage", Child(t, "Active", typeof(Image)).GetComponent<Image>()).Set("_errorImage", Child(t, "Error", typeof(Image)).GetComponent<Image>());
        }

        private static Button Part(LabyrinthManager game, string name) => game.transform.Find($"MainParent/{name}").GetComponent<Button>();

        /// <summary>
        /// Returns the blocks in list order, which is the order the run executes them.
        /// </summary>
        private static LabyrinthCodeElement[] Commands(LabyrinthManager game) =>
            game.transform.Find("MainParent/List/Content").GetComponentsInChildren<LabyrinthCodeElement>();

        /// <summary>
        /// Clicks each direction button in turn, then steps the host twice before the list is read.
        /// </summary>
        private static void Add(LabyrinthManager game, params string[] directions)
        {
            foreach (var direction in directions) Click(Part(game, direction));
            Host.Step(2);
        }

        /// <summary>
        /// The player is parented to the cell it stands in, so the parent's name gives its
        /// position.
        /// </summary>
        private static Transform PlayerCell(LabyrinthManager game) => game.GetComponentInChildren<LabyrinthPlayer>().transform.parent;

        /// <summary>
        /// One flag per block, in list order, telling whether its error image is shown.
        /// </summary>
        private static bool[] Errors(LabyrinthManager game) => Commands(game).Select(c => c.transform.Find("Error").GetComponent<Image>().enabled).ToArray();

        /// <summary>Runs the commands to a failure, checks where it left the player and which blocks it marked, then reads the error line.</summary>
        private static void Fails(LabyrinthManager game, int failures, string cell, bool[] errors, params string[] directions)
        {
            Add(game, directions);
            Click(Part(game, "Check"));
            // `failures` counts ErrorInMgBlock marks since the game started, so each call passes
            // the running total.
            Assert.True(Host.RunUntil(() => Mark.Marks.Count(m => m == "ErrorInMgBlock") == failures, 8));
            Assert.Equal(cell, PlayerCell(game).name);
            Assert.Equal(errors, Errors(game));
            ClickScreen();
            ClickScreen();
        }

        [Fact]
        public void BlocksReorderedStepsCycledAndARouteEndingWithDoOnTheFinishWins()
        {
            var scene = Boot();
            var game = _minigame.Load(scene, startCommand: false);
            // Down, Right, Left ends without Do, and Check stays disabled.
            Add(game, "Down", "Right", "Left");
            Assert.False(Part(game, "Check").interactable);
            Assert.Equal(new[] { "вниз", "вправо", "влево" }, Commands(game).Select(c => c.transform.Find("Text").GetComponent<TMP_Text>().text));
            // Deleting the third block (Left) leaves Down, Right; adding Do lets Check be clicked.
            Click(Commands(game)[2].transform.Find("Delete").GetComponent<Button>());
            Add(game, "Do");
            Assert.True(Part(game, "Check").interactable);

            var right = Commands(game)[1];
            // Dragging the second block onto the first one's position moves Right to the front.
            right.OnBeginDrag(new PointerEventData(null) { position = right.transform.position });
            right.OnEndDrag(new PointerEventData(null) { position = Commands(game)[0].transform.position });
            Host.Step(2);
            Assert.Equal(new[] { Direction.Right, Direction.Down, Direction.Do }, Commands(game).Select(c => c.GetCurrentData().dir));
            var steps = new List<int>();
            // Increase steps 1 → 2 → 3 → 1, so three clicks bring Right back to one step and the
            // route stays right.
            for (int i = 0; i < 3; i++)
            {
                Click(right.transform.Find("Steps/Increase").GetComponent<Button>());
                steps.Add(right.GetCurrentData().stepsAmount);
            }

            Assert.Equal(new[] { 2, 3, 1 }, steps);
            Click(Part(game, "Check"));
            Assert.True(Host.RunUntil(() => Mark.Marks.Contains("CompleteMgBlock"), 6));
            Assert.Equal("Cell4", PlayerCell(game).name);
            Assert.Equal(4, game.transform.Find("MainParent/Line").GetComponent<LineRenderer>().positionCount);
            Wins(game);
        }

        [Fact]
        public void WallsLeavingTheGridStepsOffTheRouteAndDoElsewhereFailWithHintsAndTheLastAttemptReplaysTheRoute()
        {
            // Five attempts are allowed; the fifth ends the game and shows the right route. Junior
            // mode shows icons instead of text.
            _minigame.Data.Set("_attemptsToShowRightAnswersAndEndMG", 5);
            _minigame.Game.Set("isJunior", true);
            var errorBlock = _minigame.Block("ErrorInMgBlock");
            // A Say line is added to the error block, so each failure also shows a dialog.
            errorBlock.CommandList.Add(errorBlock.gameObject.AddComponent<Fungus.Say>().Set("storyText", "Try again"));
            var scene = Boot();
            var game = _minigame.Load(scene, startCommand: false);
            // Closing the rules window hides it and starts the main parent's show animation.
            Click(game.transform.Find("MainParent/RulesWindow/Close").GetComponent<Button>());
            Assert.True(game.transform.Find("MainParent").GetComponent<Animation>().IsPlaying("MainParentShowAnimation"));
            Assert.False(game.transform.Find("MainParent/RulesWindow").gameObject.activeSelf);

            Add(game, "Down");
            Assert.True(Commands(game)[0].transform.Find("IconDown").gameObject.activeSelf);
            Assert.False(Commands(game)[0].transform.Find("Text").gameObject.activeSelf);
            // Down hits the wall under the start, so the player stays in Cell0 and only the first
            // block is marked.
            Fails(game, 1, "Cell0", new[] { true, false }, "Do");

            Add(game, "Up");
            // After a failure the old blocks are gone and each new block is checked at once
            // against the right route at its position. Up is not Right, so it shows an error.
            Assert.Equal(new[] { true }, Errors(game));
            // Up from the top row leaves the grid, so the player again ends in Cell0.
            Fails(game, 2, "Cell0", new[] { true, false }, "Do");

            Add(game, "Right", "Right");
            // The first Right matches the route; the second does not, and only it is marked.
            Assert.Equal(new[] { false, true }, Errors(game));
            // Right, Right reaches Cell2; Do there is not on the finish, so Do is marked too.
            Fails(game, 3, "Cell2", new[] { false, true, true }, "Do");

            Fails(game, 4, "Cell0", new[] { true }, "Do");
            // The fifth attempt is wrong as well. FailMgBlock runs, the right route is replayed,
            // and the list ends as Right, Down, Do with the player on the finish.
            Add(game, "Left", "Do");
            Click(Part(game, "Check"));
            Assert.True(Host.RunUntil(() => Mark.Marks.Contains("FailMgBlock"), 8));
            Assert.True(Host.RunUntil(() => Mark.Marks.Contains("CompleteMgBlock"), 10));
            Assert.Equal(new[] { Direction.Right, Direction.Down, Direction.Do }, Commands(game).Select(c => c.GetCurrentData().dir));
            Assert.Equal("Cell4", PlayerCell(game).name);
        }
    }
}
