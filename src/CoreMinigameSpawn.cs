/*
 * Spawn point that instantiates one core-puzzle piece from the data entry at its index. It
 * initialises the piece with that entry's id, image, text and colour, registers it in the
 * manager's piece list and becomes active.
 */
using PrivaVex.Minigames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CoreMinigameSpawn : DragDropSpawn
{
    private CoreMinigame _coreMinigameManager;
    internal override void Init(DragDropManager manager, int spawnId)
    {
        _coreMinigameManager = (CoreMinigame)manager;
        
        SpawnPiece(_coreMinigameManager._coreMinigameData, spawnId);
        
        base.Init(manager, spawnId);
    }

    internal void SpawnPiece(CoreMinigameData data, int id)
    {
        var piece = Instantiate(data.PiecePrefab, pieceParent);
        var pieceComp = piece.GetComponent<CoreMinigameSlot>();
        insertedPiece = pieceComp;
        pieceComp.Init(_coreMinigameManager, data.PuzzleBasePieces[id].id, data.PuzzleBasePieces[id].pieceImage,
            data.PuzzleBasePieces[id].pieceText, data.PuzzleBasePieces[id].color,this);

        gameObject.SetActive(true);
        
        _coreMinigameManager._pieces.Add(pieceComp);
    }

    /// <summary>
    /// Only clears the piece reference and hides the spawn; the piece object itself is left
    /// untouched.
    /// </summary>
    internal void Reset()
    {
        insertedPiece = null;
        gameObject.SetActive(false);
    }
}
