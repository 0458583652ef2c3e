/*
 * Drag-and-drop puzzle in which targets work in pairs: a pair is right when the pieces in a target
 * and in its pairTarget share a slotId. The check button is enabled only while every target and
 * its partner hold pieces. CheckCorrection then either ends the game or shows hints, reports an
 * error and drops the slots. ShowRightAnswers fills each empty target and its partner with the two
 * pieces whose id equals the target's index, then checks again. Every entry of _targets must be a
 * FileSystemTarget, since several loops cast to it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PrivaVex.Minigames;
using UnityEngine;
using UnityEngine.UI;

public class FileSystemMinigame : DragDropManager
{
    public FileSystemData _fileSystemData;
    private int _neededSlotsToComplete;
    private int _completedSlots;
    [SerializeField] private Button checkCorrectionButton;

    internal override void Init(PrivaVex.Data.MinigameData md)
    {
        base.Init(md);
        _data = (FileSystemData)md;
        if (checkCorrectionButton != null)
        {
            checkCorrectionButton.onClick.AddListener(CheckCorrection);
            checkCorrectionButton.interactable = false;
        }

        for (int i = 0; i < _fileSystemData.PuzzleBaseTargetSlots.Count; i++)
        {
            _targets[i].Init(i, _data, this);
        }
    }

    public override void StartMinigame()
    {
        var firstStart = !gameStarted;
        base.StartMinigame();
        // Pieces are spawned only the first time. Spawn i receives piece i in order, because no
        // shuffle happens here.
        if (!firstStart) return;
        _neededSlotsToComplete = _fileSystemData.PuzzleBaseTargetSlots.Count;

        for (int i = 0; i < _fileSystemData.PuzzleBasePieces.Count; i++)
        {
            spawns[i].Init(this, i);
        }
    }

    public override void DispatchSlotChanged()
    {
        base.DispatchSlotChanged();
        // Stops at the first target or partner without a piece; if none is found, the button turns
        // on.
        foreach (FileSystemTarget target in _targets)
        {
            if (!target.HasPieceInserted || !target.pairTarget.HasPieceInserted)
            {
                checkCorrectionButton.interactable = false;
                return;
            }
        }
        checkCorrectionButton.interactable = true;
    }

    public void CheckCorrection()
    {
        checkCorrectionButton.interactable = false;
        int slotCounter = 0;
        _completedSlots = 0;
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
            // A pair is visited from each of its targets listed in _targets. The first mismatch
            // shows hints, starts the error result and ends the check.
            foreach (FileSystemTarget target in _targets)
            {
                if (target.pairTarget.InsertedPiece.slotId == target.InsertedPiece.slotId)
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
    protected override void ShowTargetsHints()
    {
        foreach (FileSystemTarget target in _targets)
        {
            // If either side of a pair is empty, both outlines are cleared so no stale verdict
            // remains.
            if (!target.HasPieceInserted || !target.pairTarget.HasPieceInserted)
            {
                target.HideOutline();
                target.pairTarget.HideOutline();
                continue;
            }

            var color =
                target.pairTarget.InsertedPiece.slotId == target.InsertedPiece.slotId
                    ? _fileSystemData.RightOutlineColor
                    : _fileSystemData.WrongOutlineColor;
            target.ShowOutline(color);
            target.pairTarget.ShowOutline(color);
        }
    }

    protected override IEnumerator ShowRightAnswers()
    {
        TurnOnClickBlocker();

        yield return new WaitForSeconds(1f);

        Debug.Log("Все слоты вернулись на начальные позиции");
        for (var i = 0; i < _targets.Count; i++)
        {
            if (!_targets[i].HasPieceInserted)
            {
                var target = (FileSystemTarget)_targets[i];
                var pairTarget = target.pairTarget;
                // Pieces are matched by an id equal to the target index. For empty target 2, the
                // first piece with slotId 2 goes to that target and the second goes to its
                // partner, so at least two such pieces must exist.
                var slots = _pieces.FindAll(x => x.slotId == i);

                ManualMovePieceToSlot(slots[0], target, 0.5f);
                ManualMovePieceToSlot(slots[1], pairTarget, 0.5f);
                yield return new WaitForSeconds(1f);
            }
        }
        TurnOffClickBlocker();
        CheckCorrection();
    }
    protected override void ShowTargetsIsRight()
    {
        foreach (FileSystemTarget target in _targets)
        {
            // Only the target itself is marked; its partner is marked only if it also appears in
            // _targets.
            if (target.HasPieceInserted && target.pairTarget.HasPieceInserted)
            {
                bool isRight = target.pairTarget.InsertedPiece.slotId == target.InsertedPiece.slotId;
                target.ShowIsRight(isRight);
            }
        }
    }
}
