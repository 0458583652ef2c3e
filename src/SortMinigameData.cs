/*
 * Data asset for the sorting puzzle, adding nothing to DragDropData.
 */
using PrivaVex.Minigames;
using UnityEngine;

[CreateAssetMenu(menuName = "Minigames/SortMinigameData", fileName = "SortMinigameData")]
public class SortMinigameData : DragDropData
{
}
