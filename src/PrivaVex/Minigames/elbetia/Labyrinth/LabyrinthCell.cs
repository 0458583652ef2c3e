/*
 * Sets up one labyrinth cell from inspector values. InitCell colors the cell's Image by its type,
 * shows the event image only on the finish cell, switches each wall on or off and records the grid
 * position, which GetCellType and GetCellPosition then return.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace PrivaVex.Minigames.elbetia.Labyrinth
{
    public enum CellType { Start, Default, Obstacle, Event, Finish }

    public class LabyrinthCell : MonoBehaviour
    {
        [SerializeField] private CellType _type;

        [SerializeField] private Color _startColor;
        [SerializeField] private Color _defaultColor;
        [SerializeField] private Color _obstacleColor;
        [SerializeField] private Color _eventColor;
        [SerializeField] private Color _finishColor;

        /// <summary>
        /// Pairs a wall object with whether InitCell shows it.
        /// </summary>
        [System.Serializable]
        public struct WallData {
            public bool WallEnabled;
            public GameObject Wall;
        }

        [SerializeField]
        List<WallData> walls;

        private LabyrinthManager _manager;
        private Vector2 _cellPosition;
        private string _text;
        
        [SerializeField] 
        private Image eventImage;

        /// <summary>
        /// Needs an Image on the same object. The position is stored only here, so GetCellPosition
        /// returns zero until InitCell runs.
        /// </summary>
        public void InitCell(Vector2 pos) {
            Image image = GetComponent<Image>();

            Color cellColor;
            switch (_type)
            {
                case CellType.Start:
                    cellColor = _startColor;
                    break;
                
                case CellType.Default:
                    cellColor = _defaultColor;
                    break;
                
                case CellType.Event:
                    cellColor = _eventColor;
                    break;
                
                case CellType.Finish:
                    cellColor = _finishColor;
                    break;
				
				// Any type without its own case, Obstacle included, gets the default color.
				default:
					cellColor = _defaultColor;
					break;
            }
            
            image.color = cellColor;
            
            // Only finish cells show the event image; every other type hides it.
            eventImage.enabled = _type == CellType.Finish;

            foreach (WallData wallData in walls)
                wallData.Wall.SetActive(wallData.WallEnabled);

            _cellPosition = pos;
        }

        public CellType GetCellType()
        {
            return _type;
        }

        public Vector2 GetCellPosition()
        {
            return _cellPosition;
        }
    }
}
