/*
 * Spawn point that instantiates one piece from the data entry at its index and registers it in the
 * manager's piece list.
 */
using PrivaVex.Minigames;
using UnityEngine;

public class OsStagesMinigameSpawn : DragDropSpawn
{
    OsStagesMinigame _osStagesMinigameManager;

    internal override void Init(DragDropManager manager, int spawnId)
    {
        _osStagesMinigameManager = (OsStagesMinigame) manager;
        // The manager field is assigned first because SpawnPiece passes it to the piece; the piece
        // exists before base.Init runs.
        SpawnPiece(_osStagesMinigameManager._stagesData, spawnId);
        base.Init(manager, spawnId);
    }

    internal void SpawnPiece(OsStagesMinigameData data, int id)
    {
        // PiecePrefab must carry an OsStagesMinigameSlot, or GetComponent returns null and the
        // Init call throws.
        OsStagesMinigameSlot piece = Instantiate(data.PiecePrefab, pieceParent).GetComponent<OsStagesMinigameSlot>();
        insertedPiece = piece;
        piece.Init(_osStagesMinigameManager, data.PuzzleBasePieces[id].id, data.PuzzleBasePieces[id].pieceImage, data.PuzzleBasePieces[id].color, data.PuzzleBasePieces[id].additionalColor, data.PuzzleBasePieces[id].pieceText,this);
        gameObject.SetActive(true);
        _osStagesMinigameManager._pieces.Add(piece);
    }

    internal void Reset()
    {
        // Clears the reference and hides the spawn; the piece object itself is not destroyed here.
        insertedPiece = null;
        gameObject.SetActive(false);
    }
}
