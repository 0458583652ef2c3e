/*
 * Base for drag-and-drop minigames. It keeps the spawns, targets and pieces, tracks which piece is
 * held and which target is under it, and raises events that pieces and targets call into. Each
 * error adds an attempt, and slot changes show hints only within a window of attempts.
 * ManagerMovePieceToSlot-style scripted moves are handled by ManualMovePieceToSlot, which replays
 * a piece's drag callbacks under a tween; subclasses override the hint and right-answer displays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PrivaVex.Data;
using PrivaVex.Gameplay;
using PrivaVex.Managers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.UI;
using Random = System.Random;

namespace PrivaVex.Minigames
{
    public class DragDropManager : MinigameCl
    {
        [SerializeField] protected bool spawnableSlots = true;
        [HideInInspector] public ControlsManager _controlsManager;
        [SerializeField] internal List<DragDropSpawn> spawns;
        [SerializeField] protected List<DragDropTarget> _targets = new List<DragDropTarget>();
        [SerializeField] protected Transform targetsParent;
        [SerializeField] internal List<DragDropSlot> _pieces = new List<DragDropSlot>();
        /// <summary>
        /// Set by a piece on pointer down and cleared on pointer up; pieces ignore drag events
        /// unless they are this one.
        /// </summary>
        internal DragDropSlot draggingPiece;
        /// <summary>
        /// Read on every drag frame by DragDropSlot to decide whether to snap into this target.
        /// </summary>
        internal DragDropTarget selectedTargetSlot;
        internal bool isDragging;
        [SerializeField] internal Transform draggingPieceParent;
        internal RectTransform insertTrigger;
        protected DragDropData _dragDropData;

        public event Action OnSlotChanged;


        public event Action<DragDropTarget, DragDropSlot> OnDraggedToOccupiedTarget;

        internal override void Init(MinigameData md)
        {
            // Fetched before base.Init runs; the cast of md afterwards throws if md is not a
            // DragDropData.
            _controlsManager = (ControlsManager)CoreCL.Instance.GetManager(typeof(ControlsManager));
            base.Init(md);
            _dragDropData = (DragDropData)md;
        }

        public virtual void DispatchSlotChanged()
        {
            OnSlotChanged?.Invoke();

            // Hints show from AttemptsToShowHints up to, but not including,
            // AttemptsToShowRightAnswersAndEndMG; with 2 and 4, attempts 2 and 3 show hints.
            if (_currentAttempt >= _data.AttemptsToShowHints && _currentAttempt < _data.AttemptsToShowRightAnswersAndEndMG) ShowTargetsHints();
        }

        public void NotifySlotOccupied(DragDropTarget target, DragDropSlot slot)
        {
            OnDraggedToOccupiedTarget?.Invoke(target, slot);
        }

        public override void StartMinigame()
        {
            base.StartMinigame();
        }


        protected override void EndMinigame()
        {
            base.EndMinigame();
        }

        internal override void InformError()
        {
            // The attempt count rises before base.InformError, so the base sees the updated
            // number.
            IncreaseAttempt();
            Debug.Log($"Текущая попытка: {_currentAttempt}");
            base.InformError();
        }

        protected virtual void DropSlots()
        {
            foreach (DragDropSlot slot in _pieces) slot.ReturnToSpawn();
        }

        protected void ManualMovePieceToSlot(DragDropSlot piece, DragDropTarget target, float duration)
        {
            Debug.Log($"Перемещение куска {piece.name}[{piece.transform.position}] в {target.name}[{target.transform.position}]");
            Vector3 startingPos = piece.transform.position;
            Vector3 endPos = target.transform.position;

            // Pointer id -1 is Unity's left mouse id and the button defaults to left, so the
            // piece's left-button checks accept these events.
            PointerEventData eventData = new PointerEventData(EventSystem.current)
            {
                pointerId = -1,
                position = startingPos,
            };

            PointerEventData endPointerData = new PointerEventData(EventSystem.current)
            {
                pointerId = -1,
                position = endPos,
            };

            piece.OnPointerEnter(eventData);

            // OnBeginDrag and OnEndDrag do nothing for a piece that is not draggable, yet the
            // tween still moves that piece and inserts it.
            piece.OnBeginDrag(eventData);
            // The tween alone moves the piece; the drag loop would pull it toward the pointer.
            piece.StopAllCoroutines();

            // SetLink kills the tween if the piece's GameObject is destroyed first.
            piece.transform.DOMove(endPos, duration)
                .OnComplete(() =>
                {
                    // OnEndDrag returns the piece to its spawn unless it is under a target;
                    // reparenting afterwards puts it in the target anyway, with its link to it.
                    piece.OnEndDrag(endPointerData);

                    piece.transform.SetParent(target.pieceParent);
                    piece.transform.localPosition = Vector3.zero;
                    piece._insertedTargetSlot = target;
                    target.OnItemInsertion(piece);
                })
                .SetLink(piece.gameObject);
        }

        protected virtual void ShowTargetsHints()
        {
            Debug.LogWarning("Base in Method ShowTargetsHints. Need to override");
        }

        protected virtual void ShowTargetsIsRight()
        {
            Debug.LogWarning("Base in Method ShowTargetsIsRight. Need to override");
        }

        protected IEnumerator ShowResult(Action resultAction)
        {
            TurnOnClickBlocker();
            ShowTargetsIsRight();

            // WaitForSeconds uses scaled time, so the pause stretches if timeScale is lowered; the
            // click blocker stays on until the action has run.
            yield return new WaitForSeconds(1.5f);

            resultAction?.Invoke();

            TurnOffClickBlocker();
        }
    }
}
