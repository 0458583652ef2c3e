/*
 * Runs an ordering puzzle where draggable pieces must be dropped on targets whose TargetSlotId
 * equals the piece's slotId. Init shuffles the spawn points, initializes the targets and spawns
 * one piece per data entry. Every slot change re-enables the check button only when all targets
 * are filled. CheckCorrection compares each target with its piece, then either shows hints and
 * calls InformError and DropSlots, or shows hints and ends the game. ShowRightAnswers moves each
 * piece onto a matching free target and then runs the same check.
 */
using System.Collections;
using System.Linq;
using PrivaVex.Data;
using PrivaVex.Minigames;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class OsStagesMinigame : DragDropManager
{
    public OsStagesMinigameData _stagesData;

    [SerializeField] private Button checkCorrectionButton;

    private int _neededSlotsToComplete;
    private int _completedSlots;

    internal override void Init(MinigameData md)
    {
        base.Init(md);
        // Must be set before the spawns are initialized below, since each OsStagesMinigameSpawn
        // reads _stagesData from this manager to build its piece.
        _stagesData = (OsStagesMinigameData) md;

        if (checkCorrectionButton != null)
            checkCorrectionButton.onClick.AddListener(CheckCorrection);

        //Random shuffle
        for (var i = 0; i < spawns.Count; i++)
        {
            // Fisher–Yates shuffle: position i swaps with a random index from i to the end
            // (Random.Range with int bounds excludes the max), so piece i below lands on a random
            // spawn point.
            var rnd = Random.Range(i, spawns.Count);
            var temp = spawns[i];
            spawns[i] = spawns[rnd];
            spawns[rnd] = temp;
        }

        // Needs at least as many entries in _targets as target slots in the data; each target gets
        // its list index as id.
        for (var i = 0; i < _stagesData.PuzzleBaseTargetSlots.Count; i++)
            _targets[i].Init(i, _data, this);

        _neededSlotsToComplete = _stagesData.PuzzleBaseTargetSlots.Count;

        // Piece data index i goes to the i-th shuffled spawn, so spawns needs at least as many
        // entries as the data has pieces.
        for (var i = 0; i < _stagesData.PuzzleBasePieces.Count; i++)
            spawns[i].Init(this, i);
    }

    public override void DispatchSlotChanged()
    {
        base.DispatchSlotChanged();
        // All is true only when every target holds a piece; an empty target list would also give
        // true.
        checkCorrectionButton.interactable = _targets.All((x) => x.HasPieceInserted);

        //Если ошибок от 1 до 3 - подсвечивать слоты с ошибкой
        if (_currentAttempt >= _data.AttemptsToShowHints && _currentAttempt < _data.AttemptsToShowRightAnswersAndEndMG)
        {
            ShowTargetsHints();
        }
    }

    public void CheckCorrection()
    {
        // Disabled before any check so it can't be pressed twice while a result plays; the early
        // return below leaves it off until the next slot change re-enables it.
        checkCorrectionButton.interactable = false;

        var inserted = 0;
        _completedSlots = 0;

        //Первичная проверка, не все вставлено
        foreach (var t in _targets)
        {
            if (t.InsertedPiece == null)
            {
                return;
            }

            inserted++;
        }

        Debug.Log(inserted + " " + _targets.Count);
        //Вставлено все, проверяем корректность
        if (inserted == _targets.Count)
        {
            foreach (var t in _targets)
            {
                // A target is right only when its own TargetSlotId equals the inserted piece's
                // slotId; the first mismatch ends the check.
                if (t.TargetSlotId == t.InsertedPiece.slotId)
                {
                    _completedSlots++;
                }
                else
                {
                    //Мигание целью сравнения
                    ShowTargetsHints();
                    // The error report runs inside the ShowResult coroutine's callback; returning
                    // right after stops scanning the remaining targets.
                    StartCoroutine(ShowResult(
                        () =>
                        {
                            InformError();
                            DropSlots();
                        }));
                    return;
                }
            }
        }

        // Reached only when no target mismatched; success then needs the match count to equal the
        // data's target-slot count.
        if (_completedSlots == _neededSlotsToComplete)
        {
            ShowTargetsHints();
            StartCoroutine(ShowResult(
                () =>
                {
                    InformCorrection();
                    EndMinigame();
                }));
        }
    }


    //Показываем правильный ответ -- слоты начинают подлетать к цели, у которой можно вставить     
    protected override IEnumerator ShowRightAnswers()
    {
        // Input is blocked for the whole animated sequence, one second per piece plus a one-second
        // lead-in.
        TurnOnClickBlocker();

        yield return new WaitForSeconds(1);
        Debug.Log("Все слоты вернулись на начальные позиции");
        foreach (var piece in _pieces)
        {
            // Takes the first target whose TargetSlotId equals this piece's slotId and whose
            // HasPieceInserted is false.
            var freeTarget = _targets.Find(x => x.TargetSlotId == piece.slotId && !x.HasPieceInserted);
            ManualMovePieceToSlot(piece, freeTarget, 0.5f);
            yield return new WaitForSeconds(1);
        }


        TurnOffClickBlocker();

        // Runs the normal check on the final layout, which ends the game through the success path
        // when every piece matched.
        CheckCorrection();
    }

    protected override void ShowTargetsHints()
    {
        foreach (var target in _targets)
        {
            if (target.HasPieceInserted)
            {
                // Empty targets keep their current outline; filled ones get the right or wrong
                // color from the same id comparison CheckCorrection uses.
                var color = target.TargetSlotId == target.InsertedPiece.slotId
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
                // Same comparison as the hints, passed as a bool to the target's own right/wrong
                // display.
                var isRight = target.TargetSlotId == target.InsertedPiece.slotId;
                target.ShowIsRight(isRight);
            }
        }
    }
}
