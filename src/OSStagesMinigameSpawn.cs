/*
 * Spawn point that instantiates one OS-stages piece from the data entry at its index. It
 * initialises the piece with that entry's id, image, colour and text, adds it to the manager's
 * piece list and activates itself.
 */
using PrivaVex.Minigames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OSStagesMinigameSpawn : DragDropSpawn
{
    private OsStagesMinigame _osStagesMinigameManager;

    internal override void Init(DragDropManager manager, int spawnId)
    {
        _osStagesMinigameManager = (OsStagesMinigame) manager;

        SpawnPiece(_osStagesMinigameManager._stagesData, spawnId);

        base.Init(manager, spawnId);
    }

    internal void SpawnPiece(OsStagesMinigameData data, int id)
    {
        var piece = Instantiate(data.PiecePrefab, pieceParent);
        var pieceComp = piece.GetComponent<OSStagesMinigameSlot>();
        insertedPiece = pieceComp;
        pieceComp.Init(_osStagesMinigameManager, data.PuzzleBasePieces[id].id, data.PuzzleBasePieces[id].pieceImage,
            data.PuzzleBasePieces[id].color, data.PuzzleBasePieces[id].pieceText, this);

        gameObject.SetActive(true);

        _osStagesMinigameManager._pieces.Add(pieceComp);
    }

    /// <summary>
    /// Only drops the piece reference and hides the spawn; the piece object is left as it is.
    /// </summary>
    internal void Reset()
    {
        insertedPiece = null;
        gameObject.SetActive(false);
    }
}
