/*
 * Data asset for the file-system puzzle that adds big piece and target prefabs. FileSystemSpawn
 * takes the big piece prefab when its isBig flag is set.
 */
using UnityEngine;
using PrivaVex.Data;
using PrivaVex.Minigames;

[CreateAssetMenu(menuName = "Minigames/FileSystemData", fileName = "FileSystemData")]
public class FileSystemData : DragDropData
{
    [SerializeField] protected GameObject pieceBigPrefab;
    [SerializeField] protected GameObject targetSlotBigPrefab;
    internal GameObject PieceBigPrefab => pieceBigPrefab;
    internal GameObject TargetSlotBigPrefab => targetSlotBigPrefab;
}
