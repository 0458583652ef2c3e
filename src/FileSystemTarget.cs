/*
 * Drop target for the file-system puzzle that refuses pieces of the other size and clears its
 * outline when a piece leaves.
 */
using PrivaVex.Minigames;
using System.Collections.Generic;
using PrivaVex.Data;
using TMPro;
using UnityEngine;

public class FileSystemTarget : DragDropTarget
{
    [SerializeField] private List<int> idForInsertion;
    public FileSystemTarget pairTarget = null;

    [SerializeField] private TextMeshProUGUI _debugText;
    [SerializeField] private bool smallTarget = false;

    internal override void Init(int id, MinigameData data, DragDropManager manager)
    {
        base.Init(id, data, manager);

        if (_debugText != null)
        {
            _debugText.text = id.ToString();
        }
    }

    internal override void OnItemInsertion(DragDropSlot slot)
    {
        base.OnItemInsertion(slot);
        var s = (FileSystemSlot)slot;

        // The base insertion has already run before the piece is sent back to its spawn.
        if (s.smallSlot != smallTarget)
        {
            s.ReturnToSpawn();
            return;
        }
    }

    internal override void OnItemRemove(DragDropSlot slot)
    {
        base.OnItemRemove(slot);
        // Clears the right or wrong outline so it does not stay on an empty target.
        HideOutline();
    }
}
