/*
 * Declares an empty class with no fields or methods.
 */
namespace PrivaVex.Minigames.elbetia.Labyrinth
{
    public class LabyrinthTextArea
    {
    }
}
