/*
 * Three scene state identifiers; Museum is zero and thus the default.
 */
namespace PrivaVex.Gameplay
{
    public enum SceneStateId
    {
        Museum,
        LabyrinthCorner,
        LabyrinthCenter
    }
}
