/*
 * Drop target in a sorting row that shares its zone's rect as insert trigger and asks that zone to
 * pick the next open target whenever a piece enters or leaves.
 */
using PrivaVex.Data;
using PrivaVex.Minigames;
using UnityEngine;

public class SortMinigameTarget : DragDropTarget
{
    [Range(0, 5)]
    [SerializeField] private int sortTargetId;
    [SerializeField] private TMPro.TextMeshProUGUI _debugText;
    
    internal override void Init(int id, MinigameData data, DragDropManager manager)
    {
        base.Init(id, data, manager);
        if (_debugText != null)
            _debugText.text = id.ToString();
    }

    public void AssignTargetZone(RectTransform zone)
    {
        // Every target in a zone gets the same rect, which must also carry the
        // SortMinigameTargetZone the insertion handlers look up.
        insertTrigger = zone;
    }

    internal override void OnItemInsertion(DragDropSlot slot)
    {
        Debug.Log("Item insert to sort target");
        base.OnItemInsertion(slot);
        // Runs after the base handler, so the zone re-enables only the first target left empty.
        insertTrigger.GetComponent<SortMinigameTargetZone>().UpdateCurrentTarget();
    }

    internal override void OnItemRemove(DragDropSlot slot)
    {
        base.OnItemRemove(slot);
        insertTrigger.GetComponent<SortMinigameTargetZone>().UpdateCurrentTarget();
        // Also clears any hint outline left from the last check.
        HideOutline();
    }

    private void InsertObject(SortMinigameSlot minigameObject)
    {
    }
}
