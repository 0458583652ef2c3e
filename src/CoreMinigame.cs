/*
 * Runs a drag-and-drop puzzle where each piece must land on the target whose TargetSlotId equals
 * the piece's slotId. Init shuffles the spawn points and initialises the targets, and
 * StartMinigame fills the spawns with pieces once. The check button is enabled only while every
 * target holds a piece, and it calls CheckCorrection, which either ends the game or reports an
 * error and drops the slots. ShowRightAnswers places every piece itself and then runs the same
 * check.
 */
using System.Collections;
using System.Linq;
using PrivaVex.Minigames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CoreMinigame : DragDropManager
{
    public CoreMinigameData _coreMinigameData;
    [SerializeField] private Button checkCorrectionButton;
    private int _neededSlotsToComplete = 0;
    private int _completedSlots;

    internal override void Init(PrivaVex.Data.MinigameData md)
    {
        base.Init(md);
        _data = (CoreMinigameData)md;

        if (checkCorrectionButton != null)
        {
            checkCorrectionButton.onClick.AddListener(CheckCorrection);
            checkCorrectionButton.interactable = false;
        }
        // Fisher–Yates shuffle: each position swaps with a random one from itself to the end,
        // since Range's int upper bound is exclusive. Piece i therefore later lands at a random
        // spawn.
        for (var i = 0; i < spawns.Count; i++)
        {
            var temp = spawns[i];
            var randomIndex = Random.Range(i, spawns.Count);
            spawns[i] = spawns[randomIndex];
            spawns[randomIndex] = temp;
        }

        for (int i = 0; i < _coreMinigameData.PuzzleBaseTargetSlots.Count; i++)
        {
            _targets[i].Init(i, _data, this);
        }
    }

    public override void DispatchSlotChanged()
    {
        base.DispatchSlotChanged();

        checkCorrectionButton.interactable = _targets.All(x => x.HasPieceInserted);
    }

    public override void StartMinigame()
    {
        // Captured before base.StartMinigame runs, so pieces are spawned only on the first start;
        // later calls do only the base work.
        var firstStart = !gameStarted;
        base.StartMinigame();
        if (!firstStart) return;
        _neededSlotsToComplete = _coreMinigameData.PuzzleBaseTargetSlots.Count;

        for (int i = 0; i < _coreMinigameData.PuzzleBasePieces.Count; i++)
        {
            spawns[i].Init(this, i);
        }
    }

    public void CheckCorrection()
    {
        checkCorrectionButton.interactable = false;
        int slotCounter = 0;
        _completedSlots = 0;
        // Any empty target aborts the check and leaves the button disabled until
        // DispatchSlotChanged sets it again.
        foreach (var target in _targets)
        {
            if (target.InsertedPiece == null)
            {
                return;
            }

            slotCounter++;
        }
        Debug.Log($"{slotCounter} {_targets.Count}");
        if (slotCounter == _targets.Count)
        {
            // Stops at the first misplaced piece. With four targets and the third one wrong, two
            // are counted, hints are shown and the error path runs.
            foreach (var target in _targets)
            {
                if (target.TargetSlotId == target.InsertedPiece.slotId)
                {
                    _completedSlots++;
                    continue;
                }

                ShowTargetsHints();
        
                StartCoroutine(ShowResult(() =>
                {
                    InformError();
                    DropSlots();
        
                }));
        
                return;
            }
        }
        
        if (_completedSlots == _neededSlotsToComplete)
        {
            ShowTargetsHints();
        
            StartCoroutine(ShowResult(() =>
            {
                InformCorrection();
                EndMinigame();
        
            }));
        }
    }

    protected override IEnumerator ShowRightAnswers()
    {
        TurnOnClickBlocker();
        
        yield return new WaitForSeconds(1f);

        Debug.Log("Все слоты вернулись на начальные позиции");
        foreach (var piece in _pieces)
        {
            // Looks for a target with the piece's slot id that does not already report a piece, so
            // pieces sharing an id go to different targets.
            var target = _targets.Find(x => x.TargetSlotId == piece.slotId && !x.HasPieceInserted);
            ManualMovePieceToSlot(piece, target, 0.5f);
            // One second per piece, so four pieces take about five seconds including the first
            // wait.
            yield return new WaitForSeconds(1f);
        }
        
        TurnOffClickBlocker();
        CheckCorrection();
    }
    
    protected override void ShowTargetsHints()
    {
        foreach (var target in _targets)
        {
            // Empty targets keep whatever outline they had.
            if (target.HasPieceInserted)
            {
                var color =
                    target.TargetSlotId == target.InsertedPiece.slotId
                        ? _dragDropData.RightOutlineColor
                        : _dragDropData.WrongOutlineColor;
                target.ShowOutline(color);
            }
        }
    }

    protected override void ShowTargetsIsRight()
    {
        foreach (var target in _targets)
        {
            if (target.HasPieceInserted)
            {
                bool isRight = target.TargetSlotId == target.InsertedPiece.slotId;
                target.ShowIsRight(isRight);
            }
        }
    }
}
