/*
 * Declares an empty MonoBehaviour that adds no fields or behaviour.
 */
using UnityEngine;
namespace PrivaVex.Gameplay
{
    public class CharacterUi : MonoBehaviour
    {
    }
}
