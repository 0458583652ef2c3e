/*
 * Makes a row of targets fill in order: only its first empty target stays enabled. While the
 * manager reports a drag, filled targets are disabled too, and they are re-enabled once the drag
 * ends.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SortMinigameTargetZone : MonoBehaviour
{
    [SerializeField]
    protected SortMinigame manager;

    [SerializeField]
    protected List<SortMinigameTarget> _targets;
    /// <summary>
    /// Guards the block and unblock steps so each runs once per drag rather than every frame.
    /// </summary>
    protected bool filledTargetsBlocked = false;


    public void AddTarget(SortMinigameTarget t)
    {
        _targets.Add(t);
        // The target's insert trigger becomes this zone's rect.
        t.AssignTargetZone(GetComponent<RectTransform>());
        UpdateCurrentTarget();
    }

    private void Update()
    {
        if (manager != null)
        {
            if (manager.isDragging)
            {
                BlockFilledTargets();
            }
            else
            {
                UnblockFilledTargets();
            }

        }
    }

    public void BlockFilledTargets()
    {
        if (!filledTargetsBlocked)
        {
            foreach (var t in _targets)
            {
                if (t.InsertedPiece != null)
                {
                        t.enabled = false;
                }
            }

            filledTargetsBlocked = true;
        }
    }


    public void UnblockFilledTargets()
    {
        if (filledTargetsBlocked)
        {
            foreach (var t in _targets)
            {
                if (t.InsertedPiece != null)
                {
                    // Re-enables every filled target, so after a drag both filled targets and the
                    // current empty one are enabled.
                    t.enabled = true;
                }
            }

            filledTargetsBlocked = false;
        }
    }

    public bool HasPieceInserted()
    {
        // One filled target is enough; an empty zone returns false.
        return _targets.Any(x => x.HasPieceInserted);

    }

    public void UpdateCurrentTarget()
    {
        //Скрываем все таргеты
        foreach (var t in _targets)
        {
            t.enabled = false;
        }


        // E.g. with A filled and B, C empty only B stays enabled; with all filled none does.
        foreach (var t in _targets)
        {
            //Выбираем первый таргет без вставленного слота
            if (t.InsertedPiece == null)
            {
                t.enabled = true;
                return;
            }
        }
    }
}
