/*
 * Drop target for the core puzzle that reports each inserted or removed piece to a shared coloured
 * block so the block can remix its colour. It also tints the piece's background during the first
 * attempt.
 */
using PrivaVex.Minigames;
using PrivaVex.Data;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class CoreMinigameTarget : DragDropTarget
{
    [Range(0, 5)]
    [SerializeField] private int coreTargetId;

    [SerializeField] private TextMeshProUGUI _debugText;
    [SerializeField] private CoreMinigameColoredBlock coreImageToColor;

    internal override void Init(int id, MinigameData data, DragDropManager manager)
    {
        base.Init(id, data, manager);
        // The inspector value replaces whatever base.Init assigned, so correctness is decided by
        // coreTargetId. The index from the manager only shows in the debug text.
        TargetSlotId = coreTargetId;
        if (_debugText != null)
        {
            _debugText.text = id.ToString();
        }
    }

    internal override void OnItemInsertion(DragDropSlot slot)
    {
        base.OnItemInsertion(slot);
        var s = (CoreMinigameSlot)slot;
        coreImageToColor.ConnectTarget(this);
        if(dragDropManager._currentAttempt == 0)
        {
            s.SetSlotColor(s.GetColor());
        }
    }

    internal override void OnItemRemove(DragDropSlot slot)
    {
        base.OnItemRemove(slot);
        coreImageToColor.RemoveTarget(this);
        Debug.Log("Remove from target");
        CoreMinigameSlot s = (CoreMinigameSlot)(slot);
        HideOutline();
        if (dragDropManager._currentAttempt == 0)
        {
            s.SetSlotColor(Color.white);
        }
    }

    public Color GetColor()
    {
        var slot = (CoreMinigameSlot)InsertedPiece;
        if (slot != null)
        {
            return slot.GetColor();
        }
        // An empty target counts as white in the block's mix.
        return Color.white;
    }
}
