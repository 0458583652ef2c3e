using PrivaVex.Minigames;

/// <summary>
/// Piece that a UIInfoDropTarget holds and hands back when it is released.
/// </summary>
public class UIReplacmentDragAndDropSlot : DragDropSlot
{
}
