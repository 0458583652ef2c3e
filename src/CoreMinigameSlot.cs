/*
 * A draggable core-puzzle piece that carries an id and a colour. Its background stays white on the
 * first attempt unless a target sets it, and it shows its colour permanently once the attempt
 * counter is above zero.
 */
using PrivaVex.Minigames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CoreMinigameSlot : DragDropSlot
{
    private CoreMinigame _manager;
    
    [SerializeField] internal Image objImage;
    [SerializeField] internal Image bgImageToColor;
    [SerializeField] internal TextMeshProUGUI objText;
    
    [SerializeField] private Color slotColor;
    public void Init(CoreMinigame manager, int id, Sprite image, string text, Color color, CoreMinigameSpawn initSpawn)
    {
        dragDropManager = manager;
        _manager = manager;

        slotId = id;
        slotColor = color;
        if (bgImageToColor != null)
        {
            bgImageToColor.color = Color.white;
        }

        if (objImage != null)
        {
            objImage.sprite = image;
        }
        if (objText != null)
        {
            // An empty text falls back to the piece id.
            objText.text = text == string.Empty ? id.ToString() : text;
        }
        _initialSpawnSlot = initSpawn;
        _initScale = transform.localScale;
        ActiveDrag(true);
    }
    private void Update()
    {
        // Reapplied every frame, so after the first attempt any colour set through SetSlotColor is
        // overwritten.
        if (dragDropManager._currentAttempt > 0)
        {
            if (bgImageToColor != null)
            {
                bgImageToColor.color = slotColor;
            }

        }
    }

    public void SetSlotColor(Color color)
    {
        bgImageToColor.color = color;
    }
    public Color GetColor()
    {
        return slotColor;
    }
}
