/*
 * Asset type for the core puzzle that adds nothing to DragDropData.
 */
using PrivaVex;
using PrivaVex.Minigames;
using UnityEngine;

[CreateAssetMenu(menuName = "Minigames/CoreMinigameData", fileName = "CoreMinigameData")]
public class CoreMinigameData : DragDropData
{
}
