/*
 * Draggable file-system piece holding an id, an image and a label that falls back to the id when
 * the text is empty.
 */
using PrivaVex.Minigames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class FileSystemSlot : DragDropSlot
{
    private FileSystemMinigame _manager;
    [SerializeField] internal Image objImage;
    [SerializeField] internal TextMeshProUGUI objText;
    /// <summary>
    /// Compared with a target's smallTarget flag; a mismatch sends the piece back to its spawn.
    /// </summary>
    public bool smallSlot = false;
    public void Init(FileSystemMinigame manager, int id, Sprite image, Color color, Color addColor, string text,
        FileSystemSpawn initSpawn)
    {
        dragDropManager = manager;
        _manager = manager;

        slotId = id;

        if (objImage != null)
        {
            objImage.sprite = image;
        }

        if (objText != null)
        {
            objText.text = text == string.Empty ? id.ToString() : text;
        }

        _initialSpawnSlot = initSpawn;
        _initScale = transform.localScale;
        ActiveDrag(true);
    }
}
