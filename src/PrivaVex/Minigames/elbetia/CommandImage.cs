using UnityEngine;

namespace PrivaVex.Minigames.elbetia
{
    /// <summary>
    /// Command kinds shared by maze blocks and their icons.
    /// </summary>
    public enum Direction{Left, Right, Up, Do}
    
    public class CommandImage : MonoBehaviour
    {
        [SerializeField] 
        private Direction _direction;
        public Direction Direction => _direction;
    }
}
