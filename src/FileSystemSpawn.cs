/*
 * Spawn point that creates one file-system piece from the data entry at its index, using the big
 * prefab when isBig is set. It registers the piece in the manager's piece list and activates
 * itself. Reset clears its piece reference and hides it.
 */
using PrivaVex.Minigames;
using UnityEngine;
using UnityEngine.UI;

public class FileSystemSpawn : DragDropSpawn
{
    private FileSystemMinigame _fileSystemMinigameManager;
    [SerializeField] protected bool isBig = false;
    internal override void Init(DragDropManager manager, int spawnId)
    {
        _fileSystemMinigameManager = (FileSystemMinigame) manager;

        SpawnPiece(_fileSystemMinigameManager._fileSystemData, spawnId);

        base.Init(manager, spawnId);
    }
    internal void SpawnPiece(FileSystemData data, int id)
    {
        // The chosen prefab must carry a FileSystemSlot component, because Init is called on it
        // directly.
        var piece = Instantiate(!isBig ? data.PiecePrefab : data.PieceBigPrefab, pieceParent);
        var pieceComp = piece.GetComponent<FileSystemSlot>();
        insertedPiece = pieceComp;
        pieceComp.Init(_fileSystemMinigameManager, data.PuzzleBasePieces[id].id, data.PuzzleBasePieces[id].pieceImage,
            data.PuzzleBasePieces[id].color, 
            data.PuzzleBasePieces[id].additionalColor, data.PuzzleBasePieces[id].pieceText, this);

        gameObject.SetActive(true);

        _fileSystemMinigameManager._pieces.Add(pieceComp);
    }

    internal void Reset()
    {
        insertedPiece = null;
        gameObject.SetActive(false);
    }
}
