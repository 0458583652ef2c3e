/*
 * Declares a canvas type that adds no members to CanvasCL.
 */
namespace PrivaVex.Canvases
{
    public class AdditionalWindowsCanvas : CanvasCL
    {
    }
}
