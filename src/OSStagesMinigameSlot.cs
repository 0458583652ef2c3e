/*
 * Defines the SlotType categories and a draggable piece for the OS stages puzzle that carries an
 * id, an image and a coloured label.
 */
using PrivaVex.Minigames;
using TMPro;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
public enum SlotType
{
    CentralProcess,
    Hardware,
    OperatingSystem,
    Application,
    Software,
    SystemHandler,
    Desktop,
    Empty,
    UI,
    Interface,
    Python,
    Go,
    JavaScript,
    C,
    CPP,
    CS,
    Compiler,
    Interpreter,
    Library,
}
public class OSStagesMinigameSlot : DragDropSlot
{
    private OsStagesMinigame _manager;
    [SerializeField] internal Image objImage;
    [SerializeField] internal TextMeshProUGUI objText;

    public void Init(OsStagesMinigame manager, int id, Sprite image, Color color, string text,
        OSStagesMinigameSpawn initSpawn)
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
            // Empty text falls back to the id. The colour argument tints only the label, and only
            // when a text component is assigned.
            objText.text = text == string.Empty ? id.ToString() : text;
            objText.color = color;
        }

        _initialSpawnSlot = initSpawn;
        _initScale = transform.localScale;
        ActiveDrag(true);
    }
}
