/*
 * Makes a piece draggable through Unity's pointer and drag callbacks; the press and drag callbacks
 * do nothing while _draggable is false. Pointer down registers the piece as the manager's
 * draggingPiece and grows it. Begin drag starts a per-frame loop that either eases the piece into
 * the manager's free selectedTargetSlot or makes it follow ControlsManager's pointer under
 * draggingPieceParent. Ending the drag stops the loop, and pointer up then inserts the piece into
 * the target it sits under or sends it back to its spawn. dragDropManager must be set before any
 * callback, since each one reads it.
 */
using System;
using System.Collections;
using PrivaVex.Managers;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrivaVex.Minigames
{
    public class DragDropSlot : MonoBehaviour,IBeginDragHandler,
        IEventSystemHandler,
        IEndDragHandler,
        IDragHandler,
        IPointerDownHandler,
        IPointerUpHandler,
        IPointerEnterHandler,
        IPointerExitHandler
    {
        /// <summary>
        /// Drives both the easing rate and the loop length in AnimateWithLerp. Elapsed time grows
        /// by deltaTime times this value up to half of it, so each animation lasts about half a
        /// second whatever the setting.
        /// </summary>
        [Range(1, 20)] [SerializeField] protected float animationSpeed = 20;
        protected DragDropManager dragDropManager;
        internal int slotId;
        protected Coroutine _animationCoroutine;
        protected Coroutine _draggingCoroutine;
        protected Vector3 _initPos;
        protected Vector3 _initScale;
        protected Quaternion _initRotation;
        public DragDropSpawn _initialSpawnSlot;
        public DragDropTarget _insertedTargetSlot;
        internal bool _isOverSlot;
        /// <summary>
        /// Set once OnPointerUp has run. Both the pointer-up event and OnEndDrag call OnPointerUp,
        /// and this flag stops the second call from handling the release again. Reset on pointer
        /// down and begin drag.
        /// </summary>
        protected bool _wasCalled = false;
        /// <summary>
        /// True from pointer down until the release animation ends; while set, hover enter and exit
        /// leave the scale alone.
        /// </summary>
        protected bool _objectDragging = false;

        /// <summary>
        /// When set, a piece snapped over a target eases to customRotationAmount as a world
        /// rotation and to customScaleAmount as its local scale, instead of the target's rotation
        /// and unit scale.
        /// </summary>
        [Header("Transform while is over slot")] [SerializeField]
        protected bool customTransform;

        [SerializeField] protected Quaternion customRotationAmount;
        [SerializeField] protected Vector3 customScaleAmount;
        
        protected bool _draggable;

        public void ActiveDrag(bool active)
        {
            _draggable = active;
        }

        SoundManager _soundManager;
        
        private void PlayDragSound(AudioClipType clipType)
        {
            if (_soundManager == null)
            {
                _soundManager = (SoundManager)CoreCL.Instance.GetManager(typeof(SoundManager));
            }

            _soundManager.PlaySound(clipType);
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (!_draggable) return;
            if (eventData.button != PointerEventData.InputButton.Left) return;
            
            // Stopping any previous loop keeps only one drag loop moving the piece.
            if (_draggingCoroutine != null)
                StopCoroutine(_draggingCoroutine);

            _wasCalled = false;
            dragDropManager.isDragging = true;
            _draggingCoroutine = StartCoroutine(DragPiece());
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!_draggable) return;

            // Only the piece recorded on pointer down handles drag events.
            if (dragDropManager.draggingPiece != this) return;

            // The link to the target is not cleared here, so OnItemRemove runs on every drag event
            // while the link stays set.
            if (_insertedTargetSlot != null)
                _insertedTargetSlot.OnItemRemove(this);

            // Cancels any pending Invoke of CheckDragEnd, by name, while the pointer is still
            // moving.
            CancelInvoke("CheckDragEnd");
        }

        protected virtual IEnumerator DragPiece()
        {
            if (!_draggable) yield break;
            if (_animationCoroutine != null)
                StopCoroutine(_animationCoroutine);
            // Runs until stopped from outside, by CheckDragEnd, a new OnBeginDrag or
            // StopAllCoroutines. SetParent keeps world position, so reparenting each frame does
            // not make the piece jump.
            while (true)
            {
                // Snaps only while the piece is over a slot and the selected target has no piece;
                // an occupied target leaves the piece following the pointer.
                if (_isOverSlot && dragDropManager.selectedTargetSlot &&
                    !dragDropManager.selectedTargetSlot.HasPieceInserted)
                {
                    transform.SetParent(dragDropManager.selectedTargetSlot.pieceParent);
                    var parentPosition = transform.parent.position;
                    var position = new Vector3(parentPosition.x, parentPosition.y, 80);

                    var targetScale = Vector3.one;
                    // A factor of deltaTime times 15 moves the piece a share of the remaining gap
                    // each frame, about 25 percent at 60 fps, so it eases in rather than jumping.
                    // Z is held at 80.
                    transform.position = Vector3.Lerp(transform.position, position,
                        Time.deltaTime * 15f);

                    if (!customTransform)
                    {
                        transform.rotation = Quaternion.Lerp(transform.rotation, transform.parent.rotation,
                            Time.deltaTime * 15f);
                        transform.localScale = Vector3.Lerp(transform.localScale, targetScale,
                            Time.deltaTime * 15f);
                    }
                    else
                    {
                        transform.rotation = Quaternion.Lerp(transform.rotation, customRotationAmount,
                            Time.deltaTime * 15f);
                        transform.localScale = Vector3.Lerp(transform.localScale, customScaleAmount,
                            Time.deltaTime * 15f);
                    }
                }
                else
                {
                    
                    transform.SetParent(dragDropManager.draggingPieceParent);
                    var position = new Vector3(dragDropManager._controlsManager.mousePosition.x,
                        dragDropManager._controlsManager.mousePosition.y, 80);

                    var targetScale = new Vector3(1.5f, 1.5f, 1.5f);

                    transform.position = Vector3.Lerp(transform.position, position,
                        Time.deltaTime * 15f);
                    transform.rotation = Quaternion.Lerp(transform.rotation, transform.parent.rotation,
                        Time.deltaTime * 15f);
                    transform.localScale = Vector3.Lerp(transform.localScale, targetScale,
                        Time.deltaTime * 15f);
                }

                ExecuteWhileDragging();

                yield return new WaitForEndOfFrame();
            }
        }

        protected virtual void ExecuteWhileDragging()
        {
            if (!_draggable) return;
        }

        protected virtual void CheckDragEnd()
        {
            if (!_draggable) return;

            if (_draggingCoroutine != null) StopCoroutine(_draggingCoroutine);

            // A null event skips the button check in OnPointerUp.
            OnPointerUp(null);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (!_draggable) return;

            CheckDragEnd();
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (!_draggable) return;
            if (eventData.button != PointerEventData.InputButton.Left) return;
            _wasCalled = false;

            _objectDragging = true;
            
            if (_insertedTargetSlot != null)
            {
                _insertedTargetSlot.HideOutline();
            }

            if (_animationCoroutine != null)
                StopCoroutine(_animationCoroutine);
            // The target position is the current local position, so this only changes scale and
            // rotation.
            _animationCoroutine =
                StartCoroutine(AnimateWithLerp(transform.localPosition, new Vector3(1.5f, 1.5f, 1.5f),
                    new Quaternion(0, 0, 0, 0), () =>
                    {
                    }));
            // Recording the piece here lets OnDrag act and lets OnPointerUp insert the piece into
            // a target.
            dragDropManager.draggingPiece = this;
            PlayDragSound(AudioClipType.Click);
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (!_draggable) return;
            if (eventData != null)
                if (eventData.button != PointerEventData.InputButton.Left)
                    return;

            if (_wasCalled) return;
            _wasCalled = true;

            dragDropManager.isDragging = false;
            PlayDragSound(AudioClipType.DragItem);
            // This needs a held piece, and the search starts at the parent, so it finds a target
            // only when DragPiece has parented the piece under a target's pieceParent.
            if (dragDropManager.draggingPiece && transform.parent.GetComponentInParent<DragDropTarget>() != null)
            {
                _insertedTargetSlot = transform.GetComponentInParent<DragDropTarget>();

                if (_insertedTargetSlot != null) _insertedTargetSlot.OnItemInsertion(this);

                if (_animationCoroutine != null)
                    StopCoroutine(_animationCoroutine);

                // Eases to the origin of the target's pieceParent at unit scale; hover animations
                // stay blocked until it finishes.
                _animationCoroutine =
                    StartCoroutine(AnimateWithLerp(Vector3.zero, Vector3.one,
                        Quaternion.identity, () =>
                        {
                            _objectDragging = false;
                        }));
            }
            else
            {
                if (!_draggable) return;
                _insertedTargetSlot = null;
                // Without a spawn, the piece stays under its current parent but still eases to
                // _initPos and _initScale.
                if (_initialSpawnSlot != null)
                {
                    transform.SetParent(_initialSpawnSlot.pieceParent);
                }

                if (_animationCoroutine != null)
                    StopCoroutine(_animationCoroutine);

                _animationCoroutine =
                    StartCoroutine(AnimateWithLerp(_initPos, _initScale,
                        Quaternion.identity, () =>
                        {
                            _objectDragging = false;
                        }));
            }

            // Cleared in both branches, so no piece counts as held after release.
            dragDropManager.draggingPiece = null;
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            // While the button is down on a draggable piece, hovering does not change its scale.
            if (dragDropManager._controlsManager.mouseButtonDown == true && _draggable)
                return;

            if (_objectDragging == true)
                return;

            if (_animationCoroutine != null)
                StopCoroutine(_animationCoroutine);
            _animationCoroutine =
                StartCoroutine(AnimateWithLerp(transform.localPosition, new Vector3(1.1f, 1.1f, 1.1f),
                    Quaternion.identity, () =>
                    {
                    }));
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            if (dragDropManager._controlsManager.mouseButtonDown == true && _draggable)
                return;

            if (_objectDragging == true)
                return;

            if (_animationCoroutine != null)
                StopCoroutine(_animationCoroutine);
            _animationCoroutine =
                StartCoroutine(AnimateWithLerp(transform.localPosition, _initScale,
                    Quaternion.identity, () =>
                    {
                    }));
        }
        
        protected IEnumerator AnimateWithLerp(Vector3 targetPos, Vector3 targetScale, Quaternion targetRotation,
            Action onComplete)
        {
            var timeElapsed = 0f;
            // Example with the default of 20 at 60 fps: elapsed grows by about 0.33 per frame, so
            // the loop runs about 30 frames, up to 10. Vector3.Lerp clamps its factor at 1. The
            // position and scale factor, elapsed times deltaTime times 20, reaches 1 once elapsed
            // is about 3, so position and scale land exactly after about 9 frames. The rotation
            // factor, elapsed over animationSpeed, only climbs to 0.5.
            while (timeElapsed < animationSpeed / 2)
            {
                if(transform.localPosition != targetPos)
                    transform.localPosition = Vector3.Lerp(transform.localPosition, targetPos,
                    timeElapsed * Time.deltaTime * animationSpeed);
                
                if(transform.localScale != targetScale)
                    transform.localScale = Vector3.Lerp(transform.localScale, targetScale,
                    timeElapsed * Time.deltaTime * animationSpeed);
                
                if(transform.localRotation != targetRotation)
                    transform.localRotation = Quaternion.Lerp(transform.localRotation, targetRotation,
                        timeElapsed / animationSpeed);

                timeElapsed += Time.deltaTime * animationSpeed;
                yield return new WaitForEndOfFrame();
            }

            // onComplete runs only if the loop finishes; stopping the coroutine earlier skips it.
            onComplete();
        }

        public virtual void ReturnToSpawn()
        {
            // Throws if _initialSpawnSlot is null. Parents to the spawn itself, not its
            // pieceParent, then eases to its local origin and upright.
            transform.SetParent(_initialSpawnSlot.transform);

            // The target is told of the removal, but _insertedTargetSlot itself is left set.
            if (_insertedTargetSlot != null)
                _insertedTargetSlot.OnItemRemove(this);

            if (_animationCoroutine != null)
                StopCoroutine(_animationCoroutine);
            _animationCoroutine =
                StartCoroutine(AnimateWithLerp(Vector3.zero, _initScale, Quaternion.identity, () =>
                {
                }));
        }
    }
}
