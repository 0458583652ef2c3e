/*
 * Acts as a drop target in a drag-and-drop minigame. Each frame while the manager reports a
 * dragged piece, it tests the pointer against its trigger rectangle and, when the pointer is
 * inside, claims itself as the manager's selected target. HadPiece tracks entering and leaving,
 * and the virtual hooks let subclasses react to each. Init must run first: it stores the id, data
 * and manager, and turns the outline and result images transparent but active so later fades can
 * reveal them. Insertion and removal keep InsertedPiece current and notify the manager through
 * DispatchSlotChanged.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using static DG.Tweening.DOTweenModuleUI;
using static DG.Tweening.ShortcutExtensions;

namespace PrivaVex.Minigames
{
    public class DragDropTarget : MonoBehaviour
    {
        [SerializeField] protected Image _outline = null;
        [SerializeField] protected Image _rightImage = null;
        [SerializeField] protected Image _wrongImage = null;

        protected DragDropManager dragDropManager;

        [SerializeField] internal Transform pieceParent = null;
        [SerializeField] protected RectTransform insertTrigger = null;

        protected Data.MinigameData Data;
        /// <summary>
        /// Compared with the inserted piece's slotId in IsInsertedValidSlot.
        /// </summary>
        internal int TargetSlotId;
        public DragDropSlot InsertedPiece;
        internal bool HasPieceInserted = false;

        protected bool slotOverTarget = false;
        internal bool Completed = false;
        protected bool HadPiece = false;
        /// <summary>
        /// Only 0 and 180 take the axis-aligned shortcut in IsPointInPolygon4, and any other value
        /// uses the ray-crossing test. Nothing in this class assigns it, so it stays 0 unless a
        /// subclass sets it.
        /// </summary>
        protected float _rotationZ = 0;

        protected Coroutine AnimationCoroutine;
        protected bool _inHighlight = false;

        internal virtual void Init(int id, Data.MinigameData data, DragDropManager manager)
        {
            TargetSlotId = id;
            Data = data;
            dragDropManager = manager;

            // The images become active but invisible, and ShowOutline or ShowIsRight later fade
            // their alpha up to 1.
            SetImageTransparent(_rightImage);
            SetImageTransparent(_wrongImage);
            SetImageTransparent(_outline);

            _rightImage?.gameObject.SetActive(true);
            _wrongImage?.gameObject.SetActive(true);
            _outline?.gameObject.SetActive(true);
        }
        private void SetImageTransparent(Image img)
        {
            if (img == null)
                return;

            var color = Color.white;
            color.a = 0;
            img.color = color;
        }

        protected virtual void Update()
        {
            // Nothing runs until Init has set the manager and a piece is actually being dragged.
            if (dragDropManager != null && dragDropManager.draggingPiece != null)
            {
                Vector3 mousePos = dragDropManager._controlsManager.mousePosition;

                // Falls back to this object's own RectTransform when no separate insert trigger is
                // assigned.
                if (IsOver(mousePos, insertTrigger != null ? insertTrigger : GetComponent<RectTransform>()))
                {
                    // HadPiece remembers that the pointer was inside, so the exit branch runs
                    // once, on the first frame the pointer is outside.
                    HadPiece = true;
                    dragDropManager.draggingPiece._isOverSlot = true;
                    dragDropManager.selectedTargetSlot = this;

                    ExecuteWhilePieceOverTheSlot();
                }
                else if (HadPiece)
                {
                    ExecuteWhilePieceWasOverTheSlot();

                    // Another target may have claimed the piece in this frame already.
                    if (dragDropManager.selectedTargetSlot == this)
                    {
                        dragDropManager.draggingPiece._isOverSlot = false;
                        dragDropManager.selectedTargetSlot = null;
                    }

                    HadPiece = false;
                }
            }
        }

        #region Outline Mechanics 
        public void ShowOutline(Color color = default(Color))
        {
            // Guards against restarting the fade, so repeated calls fade in once, and HideOutline
            // fades out only after a ShowOutline.
            if (_inHighlight) return;

            // default(Color) is transparent black, so passing no colour, or exactly (0,0,0,0),
            // keeps the outline's current colour.
            if (color != default(Color) && _outline != null)
                _outline.color = color;

            // SetLink ties the tween to this GameObject, so DOTween kills it when the object is
            // destroyed.
            _outline?.DOFade(1, 0.5f).SetLink(gameObject);

            _inHighlight = true;
        }
        public void ShowIsRight(bool isRight)
        {
            // One image fades to full alpha and the other to zero over half a second, so only the
            // symbol matching isRight stays visible.
            _rightImage?.DOFade(isRight ? 1 : 0, 0.5f).SetLink(_rightImage.gameObject);
            _wrongImage?.DOFade(isRight ? 0 : 1, 0.5f).SetLink(_wrongImage.gameObject);
        }
        public void HideOutline()
        {
            if (!_inHighlight) return;

            _outline?.DOFade(0, 0.5f).SetLink(gameObject);

            _inHighlight = false;
        }
        #endregion

        #region Draging a Collider
        private bool IsOver(Vector3 point, RectTransform rect)
        {
            //check for mouse pointer position
            Vector3[] corners = new Vector3[4];
            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, the order
            // IsPointInPolygon4 indexes.
            rect.GetWorldCorners(corners);

            bool isOverFlag = IsPointInPolygon4(corners, point);

            if (!isOverFlag) return isOverFlag;

            //Debug lines 
            Debug.DrawRay(rect.anchoredPosition3D, point, isOverFlag ? Color.green : Color.blue);

            Debug.DrawLine(corners[0], corners[1]);
            Debug.DrawLine(corners[1], corners[2]);
            Debug.DrawLine(corners[2], corners[3]);
            Debug.DrawLine(corners[3], corners[0]);

            return isOverFlag;
        }
        #endregion

        #region Inserting
        public bool IsInsertedValidSlot()
        {
            if (InsertedPiece == null) return false;

            // An empty target is never valid, and a filled one is valid only when the piece's
            // slotId equals this target's id.
            return InsertedPiece.slotId == TargetSlotId;
        }
        public bool IsPointInPolygon4(Vector3[] polygon, Vector3 testPoint)
        {
            // With corners in GetWorldCorners order, an unrotated rect contains the point when x
            // lies between corners 0 and 3 and y between 0 and 1. The comparisons are strict, so
            // with x from 0 to 100 the point x = 100 counts as outside.
            if (_rotationZ == 0)
            {
                // Стандартная ориентация - простая проверка
                return polygon[0].x < testPoint.x && polygon[3].x > testPoint.x &&
                       polygon[0].y < testPoint.y && polygon[1].y > testPoint.y;
            }
            else if (_rotationZ == 180)
            {
                // Перевернутая ориентация - проверяем нижние координаты
                return polygon[2].x < testPoint.x && polygon[1].x > testPoint.x &&
                       polygon[2].y < testPoint.y && polygon[3].y > testPoint.y;
            }

            // Even-odd ray casting. Each edge that straddles the point's y gets the x where it
            // crosses that line, and each crossing right of the point toggles result. For the
            // square (0,0),(0,10),(10,10),(10,0) and the point (5,5), only the right edge crosses
            // at x = 10 > 5, so the point is inside. The half-open < and >= test keeps the divisor
            // nonzero.
            bool result = false;
            int j = polygon.Length - 1;

            for (int i = 0; i < polygon.Length; i++)
            {
                if ((polygon[i].y < testPoint.y && polygon[j].y >= testPoint.y) ||
                    (polygon[j].y < testPoint.y && polygon[i].y >= testPoint.y))
                {
                    if (polygon[i].x + (testPoint.y - polygon[i].y) /
                        (polygon[j].y - polygon[i].y) *
                        (polygon[j].x - polygon[i].x) > testPoint.x)
                    {
                        result = !result;
                    }
                }
                j = i;
            }
            return result;
        }
        internal virtual void OnItemInsertion(DragDropSlot slot)
        {
            InsertedPiece = slot;
            HasPieceInserted = true;

            dragDropManager.DispatchSlotChanged();
        }
        internal virtual void OnItemRemove(DragDropSlot slot)
        {
            // Works through InsertedPiece, so a piece must be inserted when this is called.
            InsertedPiece._insertedTargetSlot = null;
            InsertedPiece = null;
            HasPieceInserted = false;

            // The result symbols go back to transparent so the next piece starts without a stale
            // mark, while the outline is left as it is.
            SetImageTransparent(_rightImage);
            SetImageTransparent(_wrongImage);

            dragDropManager.DispatchSlotChanged();
        }
        #endregion

        #region Action Behaviour
        /// <summary>
        /// The base hooks only track slotOverTarget. This one runs every frame the pointer stays
        /// inside, and the next runs once on exit.
        /// </summary>
        protected virtual void ExecuteWhilePieceOverTheSlot()
        {
            slotOverTarget = true;
        }
        protected virtual void ExecuteWhilePieceWasOverTheSlot()
        {
            slotOverTarget = false;
        }
        #endregion
    }
}
