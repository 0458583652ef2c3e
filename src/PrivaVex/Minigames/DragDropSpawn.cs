/*
 * Marks where pieces return: pieceParent receives them, spawnSlotId numbers the spawn, and
 * ClearSpawn destroys the piece recorded in insertedPiece. Init stores the manager and ignores
 * spawnId.
 */
using UnityEngine;

namespace PrivaVex.Minigames
{
    public class DragDropSpawn : MonoBehaviour
    {
        protected DragDropManager manager;
        [SerializeField] internal Transform pieceParent;
        [Range(0, 30)] [SerializeField] internal int spawnSlotId;
        internal DragDropSlot insertedPiece;
        protected Coroutine AnimationCoroutine;

        internal virtual void Init(DragDropManager manager, int spawnId)
        {
            this.manager = manager;
        }

        internal virtual void ClearSpawn()
        {
            if (insertedPiece != null)
            {
                Destroy(insertedPiece.gameObject);
            }
        }
    }
}
