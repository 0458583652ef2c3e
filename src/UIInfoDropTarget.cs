/*
 * Drop target that shows either a text or an icon and can hand its current piece back to the
 * caller.
 */
using PrivaVex.Minigames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIInfoDropTarget : DragDropTarget
{
    [SerializeField] private TMP_Text _targetText;
    [SerializeField] private Image _targetImage;

    public UIReplacmentDragAndDropSlot ReleaseTarget()
    {
        if(InsertedPiece == null) return null;
        // The piece is held before OnItemRemove runs so it can be returned after removal; the cast
        // throws if it is not a UIReplacmentDragAndDropSlot.
        DragDropSlot releaseSlot = InsertedPiece;
        OnItemRemove(InsertedPiece);
        return (UIReplacmentDragAndDropSlot)releaseSlot;
    }

    public void SetUpTextInfo(string text)
    {
        _targetText.text = text;
        // Each setup hides the other element without reactivating its own, so the shown element
        // must already be active.
        _targetImage.gameObject.SetActive(false);
    }

    internal override void OnItemRemove(DragDropSlot slot)
    {
        base.OnItemRemove(slot);
    }

    public void SetUpImage(Sprite icon)
    {
        _targetImage.sprite = icon;
        _targetText.gameObject.SetActive(false);
    }
}
