namespace PrivaVex.Gameplay
{
    /// <summary>
    /// State ids of the hill location that the dialog back button treats specially: stepping back
    /// from SceneTheEnd restores HillLastReplic.
    /// </summary>
    public enum SceneStateNumber
    {
        HillLastReplic,
        SceneTheEnd
    }
}
