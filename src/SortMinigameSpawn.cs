/*
 * Spawn point for the sorting puzzle, set up in two calls: Init caches the manager and data, then
 * InitSpawn stores one piece's data and instantiates the piece. Each piece is registered in the
 * manager's piece list.
 */
using PrivaVex.Minigames;
using UnityEngine;

public class SortMinigameSpawn : DragDropSpawn
{
    SortMinigame _sortMinigameManager;

    private SortMinigameData _data;

    private DragDropData.PuzzleBasePieceData _slotData;

    internal override void Init(DragDropManager manager, int spawnId)
    {
        _sortMinigameManager = (SortMinigame) manager;
        // Reads the data from the manager's _data, which SortMinigame.Init sets before any spawn
        // is initialized in StartMinigame.
        _data = (SortMinigameData) manager._data;
        base.Init(manager, spawnId);
    }

    public void InitSpawn(DragDropData.PuzzleBasePieceData slotData)
    {
        _slotData = slotData;
        SpawnPiece();
    }

    internal void SpawnPiece()
    {
        // Needs _slotData, so it is only called through InitSpawn; the prefab must carry a
        // SortMinigameSlot.
        SortMinigameSlot piece = Instantiate(_data.PiecePrefab, pieceParent).GetComponent<SortMinigameSlot>();
        insertedPiece = piece;
        // A null or empty pieceText gives 0, and a 0 piece always counts as wrong.
        piece.Init(_sortMinigameManager, string.IsNullOrEmpty(_slotData.pieceText) ? 0 : System.Convert.ToInt32(_slotData.pieceText), _slotData.pieceImage, _slotData.pieceText, this);
        gameObject.SetActive(true);
        _sortMinigameManager._pieces.Add(piece);
    }

    internal void Reset()
    {
        // Drops the reference and hides the spawn without destroying the piece.
        insertedPiece = null;
        gameObject.SetActive(false);
    }
}
