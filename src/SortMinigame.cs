/*
 * Runs a two-row sorting puzzle: Init builds targets from the data, sending id 1 targets to the
 * second row and the rest to the first, and hands each row to its zone. On the first StartMinigame
 * it fills the shuffled spawns with pieces whose number comes from their text. The check button
 * opens once each zone holds a piece; a row passes only if its targets hold every number from 1 to
 * its length, in any order, and passing both rows ends the game. ShowRightAnswers places pieces by
 * number and reruns the check.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PrivaVex.Data;
using PrivaVex.Minigames;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;
using Random = UnityEngine.Random;

public class SortMinigame : DragDropManager
{
    public SortMinigameData _sortData;

    [SerializeField] private SortMinigameSpawnZone _spawnZone;
    public SortMinigameSpawnZone SpawnZone { get { return _spawnZone; } }

    [SerializeField] private Transform secondTargetParent;
    [SerializeField] private List<SortMinigameTarget> _secondTargets;

    [SerializeField] private SortMinigameTargetZone firstTargetZone;
    [SerializeField] private SortMinigameTargetZone secondTargetZone;



    [SerializeField] private Button checkCorrectionButton;

    private int _neededSlotsToComplete;
    private int _completedSlots;

    public bool isSlotOverSpawnZone = false;
    
    internal override void Init(MinigameData md)
    {
        base.Init(md);
        // Only the base _data field gets the cast md; the target and piece lists below are read
        // from _sortData, which Init does not assign.
        _data = (SortMinigameData) md;
        
        // Gives the spawn zone its manager before any drag can start; the zone's Update does
        // nothing until then.
        _spawnZone.Init(this);

        //Random shuffle
        for (var i = 0; i < spawns.Count; i++)
        {
            // Fisher–Yates shuffle over the spawn points; with int bounds Random.Range excludes
            // spawns.Count.
            var rnd = Random.Range(i, spawns.Count);
            var temp = spawns[i];
            spawns[i] = spawns[rnd];
            spawns[rnd] = temp;
        }



        for (var i = 0; i < _sortData.PuzzleBaseTargetSlots.Count; i++)
        {
            var data = _sortData.PuzzleBaseTargetSlots[i];
            // Targets with id 1 are parented to the second row and all others to the first, as
            // they are checked below.
            Transform parent = data.id == 1? secondTargetParent: targetsParent;
            // TargetSlotPrefab must carry a SortMinigameTarget; each target is initialized with
            // its data id rather than its list index.
            SortMinigameTarget tg = Instantiate(_sortData.TargetSlotPrefab, parent).GetComponent<SortMinigameTarget>();
            tg.Init(data.id, _data, this);
            //Targets with id 1 go to the second line, all others to the first line
            if (data.id == 1)
                _secondTargets.Add(tg);
            else
                _targets.Add(tg);
        }
        // Zones are filled after all targets exist; each AddTarget recalculates which target in
        // that zone is enabled.
        foreach (SortMinigameTarget t in _targets)
            firstTargetZone.AddTarget(t);
        foreach (var t in _secondTargets)
            secondTargetZone.AddTarget(t);

        if (checkCorrectionButton != null)
        {
            checkCorrectionButton.onClick.AddListener(CheckCorrection);
            // Starts disabled; DispatchSlotChanged turns it on once both zones hold a piece.
            checkCorrectionButton.interactable = false;
        } 
    }

    public override void StartMinigame()
    {
        // gameStarted is read before the base call; when it was already true, nothing below runs,
        // so pieces are built only once.
        var firstStart = !gameStarted;
        base.StartMinigame();
        if (!firstStart) return;

        // Total of both rows, e.g. 4 first-row and 4 second-row targets need 8 passing checks.
        _neededSlotsToComplete = _targets.Count + _secondTargets.Count;

        for (var i = 0; i < spawns.Count; i++)
        {
            // Stops at the shorter of spawns and piece data; extra spawns are left uninitialized.
            if (i >= _sortData.PuzzleBasePieces.Count) break;
            var data = _sortData.PuzzleBasePieces[i];
            var spawn = (SortMinigameSpawn) spawns[i];
            spawn.Init(this, data.id);
            // The spawn's id is overridden: the piece's slotId is parsed from pieceText, an empty
            // one giving 0. Other text that is not a number throws a FormatException.
            spawn.InitSpawn(_sortData.PuzzleBasePieces[i]);
        }
    }

    protected override void ShowTargetsHints()
    {
        for (var i = 0; i < _targets.Count; i++)
        {
            // Outline rules per row: a piece numbered 0 is wrong, a number already seen in an
            // earlier target of the same row is wrong, otherwise right. E.g. first-row pieces 2,
            // 2, 1 give right, wrong, right; position in the row is not compared.
            if (_targets[i].HasPieceInserted)
            {
                var slotId = _targets[i].InsertedPiece.slotId;
                //Пустой слот
                if (slotId == 0)
                {
                    _targets[i].ShowOutline(_sortData.WrongOutlineColor);
                }
                //задвоение
                else
                {
                    var isDuplicate = false;
                    for (int j = 0; j < i; j++)
                    {
                        // ?. skips earlier targets that are empty, since a null piece compares
                        // unequal to any slotId.
                        if (_targets[j].InsertedPiece?.slotId == slotId)
                        {
                            _targets[i].ShowOutline(_sortData.WrongOutlineColor);
                            isDuplicate = true;
                            break;
                        }
                    }
                    if (!isDuplicate)
                        _targets[i].ShowOutline(_sortData.RightOutlineColor);

                }
            }
        }
        
        // The second row uses the same rules, checked only against earlier targets of its own row.
        for (var i = 0; i < _secondTargets.Count; i++)
        {
            if (_secondTargets[i].HasPieceInserted)
            {
                var slotId = _secondTargets[i].InsertedPiece.slotId;
                //Пустой слот
                if (slotId == 0)
                {
                    _secondTargets[i].ShowOutline(_sortData.WrongOutlineColor);
                }
                //задвоение
                else
                {
                    var isDuplicate = false;
                    for (int j = 0; j < i; j++)
                    {
                        if (_secondTargets[j].InsertedPiece?.slotId == slotId)
                        {
                            _secondTargets[i].ShowOutline(_sortData.WrongOutlineColor);
                            isDuplicate = true;
                            break;
                        }
                    }
                    if (!isDuplicate)
                        _secondTargets[i].ShowOutline(_sortData.RightOutlineColor);

                }
            }
        }
    }

    protected override IEnumerator ShowRightAnswers()
    {
        TurnOnClickBlocker();

        yield return new WaitForSeconds(1);
        //В слотах лежат неправильные ответы. Двигаем слот на место, начиная с первого таргета. Паралельно двигаем второй слот в параметр
        for (var i = 0; i < _targets.Count; i++)
        {
            // Expects at least two pieces numbered i+1: the first goes to first-row target i and
            // the second to second-row target i, so _secondTargets must be at least as long as
            // _targets. E.g. i = 0 moves two pieces numbered 1.
            var piece = _pieces.FindAll(x => x.slotId == i+1);
            
            ManualMovePieceToSlot(piece[0], _targets[i], 1f);
            ManualMovePieceToSlot(piece[1], _secondTargets[i], 1f);
            yield return new WaitForSeconds(1.5f);
        }

        TurnOffClickBlocker(); 
        // The rebuilt layout then goes through the normal check, with the same hints and result.
        CheckCorrection();
    }


    /// <summary>
    /// True when the piece is not 0 and some target of t's own row holds a piece with the given
    /// slotId.
    /// </summary>
    private bool IsTargetCorrect(DragDropTarget t, int slotId)
    {
        //В слоте ничего нет - нет ошибки и нет задания
        if (t.InsertedPiece == null) return false;
        
        //Слот пустой
        if (t.InsertedPiece.slotId == 0)
        {
            return false;
        }

        // t only decides the row and must itself be filled; the number is searched across the
        // whole row. With CheckCorrection passing i+1 for each index, a row of 3 holding 3, 1, 2
        // passes, while 1, 1, 2 fails at the third target because no 3 is present.
        IEnumerable<DragDropTarget> row = _targets.Contains(t) ? _targets : _secondTargets;
        var sameSlot = row.FirstOrDefault(x =>
            x.InsertedPiece != null && x.InsertedPiece.slotId == slotId);
        //Есть соответствие
        if (sameSlot)
            return true;
        

        return false;
    }

    private void WrongResult()
    {
        ShowTargetsHints();
        // Hints are drawn before the result coroutine starts; its callback reports the error and
        // calls DropSlots.
        StartCoroutine(ShowResult(() =>
        {
            InformError();
            DropSlots();
        }));
    }

    private void CorrectResult()
    {
        ShowTargetsHints();
        // Same sequence as WrongResult, ending with InformCorrection and EndMinigame.
        StartCoroutine(ShowResult(() =>
        {
            InformCorrection();
            EndMinigame();
        }));
    }

    private void CheckCorrection()
    {
        // Disabled first so the check cannot be started again while a result plays.
        if (checkCorrectionButton != null)
            checkCorrectionButton.interactable = false;
        _completedSlots = 0;

        //Прогоняем все таргеты
        for (int i = 0; i < _targets.Count; i++)
        {
            // Target i must find a piece numbered i+1 in its row; the first failure in either row
            // stops both loops.
            if (!IsTargetCorrect(_targets[i], i+1))
            {
                //Уходим со сравнением
                WrongResult();
                return;
            }
            _completedSlots++;
        }
        
        for (int i = 0; i < _secondTargets.Count; i++)
        {
            if (!IsTargetCorrect(_secondTargets[i], i+1))
            {
                //Уходим со сравнением
                WrongResult();
                return;
            }
            _completedSlots++;
        }
        
        // Every check passed; the count is compared with the total recorded in StartMinigame, and
        // any other count takes the wrong path.
        if (_completedSlots == _neededSlotsToComplete)
        {
            CorrectResult();
            return;
        }
        
        WrongResult();
    }

    public override void DispatchSlotChanged()
    {
        base.DispatchSlotChanged();

        if (checkCorrectionButton != null)
            checkCorrectionButton.interactable = firstTargetZone.HasPieceInserted() && secondTargetZone.HasPieceInserted();
    }

    internal override void InformCorrection()
    {
        base.InformCorrection();
    }
}
