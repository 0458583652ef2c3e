/*
 * Seven named sound clip kinds, with Click as the default value.
 */
namespace PrivaVex.Managers
{
    public enum AudioClipType
    {
        Click,
        Confirm,
        DigClick1,
        DigClick2,
        DragItem,
        Error,
        Steps
    }
}
