/*
 * Plays an expanded, one-entry-per-step command list on the labyrinth grid. Each step moves the
 * player one cell, eases it onto the cell while extending a line, and stops on the first failure
 * by calling the fail callback and marking commands. Positions are 1-based grid coordinates
 * resolved to cells through LabyrinthManager.GetCellByPosition. Wall contact arrives through the
 * trigger callback as a flag that the move loop polls. Init must run before StartMoving, and
 * RefreshLines clears what a run leaves behind.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PrivaVex.Gameplay;
using PrivaVex.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaVex.Minigames.elbetia.Labyrinth
{
    using Direction = global::Direction;

    public class LabyrinthPlayer : MonoBehaviour
    {
        [SerializeField] private GameObject tempPlayerIconPrefab;
        [SerializeField] private Image playerImage;

        /// <summary>
        /// Enabled only while a sequence runs, so wall contacts are picked up only during movement.
        /// </summary>
        [SerializeField] private Collider2D _collider;

        private LabyrinthManager _manager;

        /// <summary>
        /// The start cell the player was spawned under; every reset reparents here.
        /// </summary>
        private Transform _startParent;

        private Vector2 _startPos;
        private Vector2 _currentPos;

        private bool _wallTouched;

        private LineRenderer _lineRenderer;

        private SoundManager _soundManager;

        private GameObject tempPlayerIcon;

        public void Init(LabyrinthManager manager, Vector2 startPos, LineRenderer lineRenderer)
        {
            _manager = manager;
            _startPos = startPos;
            _startParent = transform.parent;
            _currentPos = _startPos;
            _lineRenderer = lineRenderer;

            _soundManager =
                (SoundManager)PrivaVex.CoreCL.Instance.GetManager(typeof(SoundManager));
        }

        public void Show()
        {
            // While a run's temporary icon exists it stands in for the player image, so the icon
            // is toggled instead.
            if (tempPlayerIcon != null)
            {
                tempPlayerIcon.SetActive(true);
                return;
            }

            playerImage.enabled = true;
        }

        public void Hide()
        {
            if (tempPlayerIcon != null)
            {
                tempPlayerIcon.SetActive(false);
                return;
            }

            playerImage.enabled = false;
        }

        public void StartMoving(List<Direction> data, List<Direction> correctDirections,
            List<LabyrinthCodeElement> codeElements, Action failCallback, Action correctCallback)
        {
            StartCoroutine(MoveSequence());

            IEnumerator MoveSequence()
            {
                // Each run starts at the start cell with a fresh temporary icon, whose position
                // becomes the line's first point.
                if (tempPlayerIcon != null)
                {
                    Destroy(tempPlayerIcon);
                }

                playerImage.enabled = false;
                _collider.enabled = true;
                transform.SetParent(_startParent);
                transform.localPosition = Vector3.zero;

                tempPlayerIcon = Instantiate(tempPlayerIconPrefab, transform.parent);

                _currentPos = _startPos;
                _lineRenderer.positionCount = 1;
                _lineRenderer.SetPosition(0, tempPlayerIcon.transform.position);
                // data, correctDirections and codeElements are all read at the same step index i.
                for (int i = 0; i < data.Count; i++)
                {
                    // Commands of earlier steps are dimmed. A command spanning several steps is
                    // dimmed and then highlighted again by ScrollToElement.
                    for (int j = 0; j < i; j++)
                    {
                        codeElements[j].DisableCurrentElement();
                    }

                    _manager.ScrollToElement(codeElements[i], true);
                    // Adds one line point per step; the failing branches below remove it again
                    // when the step never moves.
                    _lineRenderer.positionCount += 1;
                    var dir = data[i];
                    var prevCell = _manager.GetCellByPosition(_currentPos);
                    var timePassed = 0f;

                    if (dir == Direction.Do)
                    {
                        // A Do succeeds only on the finish cell and only as the final step. The
                        // coroutine does not stop after success: Do maps to a zero move, so the
                        // player stays on the same cell through the 0.9 s animation and the
                        // remaining checks before the cleanup at the end.
                        if ((prevCell.GetCellType() == CellType.Finish) && (i == data.Count - 1))
                        {
                            correctCallback.Invoke();
                        }
                        else
                        {
                            Debug.LogError(_lineRenderer.positionCount);
                            _lineRenderer.positionCount -= 1;
                            yield return new WaitForSeconds(1);
                            failCallback.Invoke();
                            for (int j = i; j < data.Count; j++)
                            {
                                codeElements[j].ErrorCurrentElement();
                            }

                            yield break;
                        }
                    }

                    // Rows count downward, so Up lowers y and Down raises it.
                    var moveDirection = dir switch
                    {
                        Direction.Up => Vector2.down,
                        Direction.Right => Vector2.right,
                        Direction.Down => Vector2.up,
                        Direction.Left => Vector2.left,
                        Direction.Do => Vector2.zero,
                        _ => throw new ArgumentOutOfRangeException()
                    };
                    
                    _currentPos = new Vector2(_currentPos.x + moveDirection.x, _currentPos.y + moveDirection.y);
                    var nextCell = _manager.GetCellByPosition(_currentPos);
                    // No cell at the new position means the step left the grid.
                    if (nextCell == null)
                    {
                        // The point added for this step is removed, as for a Do.
                        _lineRenderer.positionCount -= 1;
                        transform.SetParent(_startParent);
                        transform.localPosition = Vector3.zero;

                        _currentPos = _startPos;
                        
                        foreach (var element in codeElements)
                        {
                            element.DefaultCurrentElement();
                        }

                        codeElements[i].ErrorCurrentElement();
                        failCallback.Invoke();
                        yield break;
                    }

                    _soundManager.PlaySound(AudioClipType.Steps);
                    transform.SetParent(nextCell.transform);

                    // Eases the player onto the cell centre for 0.9 s, covering a fraction
                    // Time.deltaTime * 10 of the remaining gap each frame, while the line's last
                    // point follows it.
                    while (timePassed < 0.9f)
                    {
                        transform.localPosition = Vector2.Lerp(transform.localPosition, Vector2.zero,
                            Time.deltaTime * 10);
                        _lineRenderer.SetPosition(Mathf.Clamp(i + 1, 0, _lineRenderer.positionCount), transform.position);
                        // Set by OnTriggerStay2D; it is cleared here so it does not carry over
                        // into the next run.
                        if (_wallTouched)
                        {
                            transform.SetParent(_startParent);
                            transform.localPosition = Vector3.zero;
                            _currentPos = _startPos;
                            failCallback.Invoke();
                            _wallTouched = false;
                            foreach (var element in codeElements)
                            {
                                element.DefaultCurrentElement();
                            }

                            codeElements[i].ErrorCurrentElement();

                            
                            yield break;
                        }

                        timePassed += Time.deltaTime;
                        yield return new WaitForEndOfFrame();
                    }

                    // Any move away from the finish cell fails after the move is shown, before the
                    // step is compared with the solution.
                    if (prevCell.GetCellType() == CellType.Finish)
                    {
                        if (dir != Direction.Do)
                        {
                            yield return new WaitForSeconds(1);

                            failCallback.Invoke();
                            for (int j = i; j < data.Count; j++)
                            {
                                codeElements[j].ErrorCurrentElement();
                            }

                            yield break;
                        }
                    }

                    // Every step must match the solution at the same index, so any other route to
                    // the finish still fails. The mismatch is also logged as a warning.
                    if (data[i] != correctDirections[i])
                    {
                        Debug.LogWarning(
                            $"Направление пути не соответствует верному (ожидается: {correctDirections[i].ToText()}, по факту: {data[i].ToText()}");
                        for (int j = i; j < data.Count; j++)
                        {
                            codeElements[j].ErrorCurrentElement();
                        }

                        yield return new WaitForSeconds(1);
                        failCallback.Invoke();
                        yield break;
                    }
                }

                // Reached only when no step failed: highlights are reset and the player image
                // replaces the temporary icon.
                foreach (var element in codeElements)
                {
                    element.DefaultCurrentElement();
                }

                playerImage.enabled = true;
                _collider.enabled = false;
                Destroy(tempPlayerIcon);
                tempPlayerIcon = null;
            }
        }

        public void RefreshLines()
        {
            // Clears what a failed run keeps in place: the line, the temporary icon, the enabled
            // collider, the hidden image and any moved parent.
            _lineRenderer.positionCount = 0;
            if (tempPlayerIcon != null)
            {
                Destroy(tempPlayerIcon);
            }

            _collider.enabled = false;
            transform.SetParent(_startParent);
            transform.localPosition = Vector3.zero;
            playerImage.enabled = true;
        }

        private void OnTriggerStay2D(Collider2D other)
        {
            // Only contact with objects on layer 8 counts, and the flag stays set until the move
            // loop reads it.
            if (other.gameObject.layer == 8)
            {
                _wallTouched = true;
            }
        }
    }
}
