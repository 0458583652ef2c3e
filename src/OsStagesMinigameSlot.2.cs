/*
 * Draggable piece for the stages puzzle: Init ties it to its manager and spawn, sets its id, tints
 * its image, colors and labels its text, and enables dragging.
 */
using PrivaVex.Minigames;
using UnityEngine;
using UnityEngine.UI;

public class OsStagesMinigameSlot : DragDropSlot
{
    [SerializeField] internal Image objImage;

    private OsStagesMinigame _manager;
    [SerializeField] internal TMPro.TextMeshProUGUI objText;

    public void Init(OsStagesMinigame manager, int id, Sprite image, Color color, Color addColor,  string text, OsStagesMinigameSpawn initSpawn)
    {
        dragDropManager = manager;
        _manager = manager;
        slotId = id;
        if (objImage != null)
            objImage.color = color;

        if (objText != null)
        {
            objText.color = addColor;
            // Empty text falls back to the numeric id as the label.
            objText.text = text == string.Empty ? id.ToString() : text;
        }

        _initialSpawnSlot = initSpawn;

        // Scale is captured here, right after instantiation, as the piece's starting scale.
        _initScale = transform.localScale;

        ActiveDrag(true);
    }
}
