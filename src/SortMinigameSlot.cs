/*
 * Draggable piece for the sorting puzzle: Init ties it to its manager and spawn, sets its number,
 * sprite and label, and enables dragging.
 */
using PrivaVex.Minigames;
using UnityEngine;
using UnityEngine.UI;

public class SortMinigameSlot : DragDropSlot
{
    [SerializeField] internal Image objImage;

    private SortMinigame _manager;
    [SerializeField] internal TMPro.TextMeshProUGUI objText;

    public void Init(SortMinigame manager, int id, Sprite image, string text, SortMinigameSpawn initSpawn)
    {
        dragDropManager = manager;
        _manager = manager;
        slotId = id;
        if (objImage != null)
            objImage.sprite = image;

        if (objText != null)
            objText.text = text == string.Empty ? id.ToString() : text;

        _initialSpawnSlot = initSpawn;

        _initScale = transform.localScale;

        ActiveDrag(true);
    }
}
