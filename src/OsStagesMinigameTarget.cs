/*
 * Drop target for the stages puzzle that labels itself with its id and clears any hint outline
 * when its piece is taken out.
 */
using PrivaVex.Data;
using PrivaVex.Minigames;
using UnityEngine;

public class OsStagesMinigameTarget : DragDropTarget
{
    [SerializeField] private TMPro.TextMeshProUGUI _debugText;
    
    internal override void Init(int id, MinigameData data, DragDropManager manager)
    {
        base.Init(id, data, manager);
        if (_debugText != null)
            _debugText.text = id.ToString();
    }

    internal override void OnItemInsertion(DragDropSlot slot)
    {
        base.OnItemInsertion(slot);
    }

    internal override void OnItemRemove(DragDropSlot slot)
    {
        base.OnItemRemove(slot);
        // Removing the piece also removes a stale right/wrong outline from the last check.
        HideOutline();
    }
}
