/*
 * Tags a UI image with a global::Direction value, readable through Direction, so code can find the
 * image matching a command.
 */
using UnityEngine;

namespace PrivaVex.Minigames.elbetia
{
    public enum Direction{Left, Right, Up, Do}
    
    public class CommandImage : MonoBehaviour
    {
        [SerializeField] 
        private global::Direction _direction;
        public global::Direction Direction => _direction;
    }
}
