/*
 * Data asset for the stages puzzle, adding nothing to DragDropData.
 */
using PrivaVex.Minigames;
using UnityEngine;

[CreateAssetMenu(menuName = "Minigames/OsStagesMinigameData", fileName = "OsStagesMinigameData")]
public class OsStagesMinigameData : DragDropData
{
}
