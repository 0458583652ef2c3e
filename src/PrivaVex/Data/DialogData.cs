namespace PrivaVex.Data
{
    /// <summary>
    /// Disabled is the default value, so a DialogData left unset starts with no position.
    /// </summary>
    public enum DialogScenePositions
    {
        Disabled,
        Left,
        Right,
        HiddenLeft,
        HiddenRight
    }
    
    /// <summary>
    /// As a struct, it is copied whenever it is passed or assigned.
    /// </summary>
    public struct DialogData
    {
        public CharacterData CharacterData;
        public DialogScenePositions pos;
        public float zoomAmount;
        public string animationName;
        public float voiceClipLength;
        /// <summary>
        /// The portrait of a sprite character (ControlDialogWithSprite); null keeps its image.
        /// </summary>
        public UnityEngine.Sprite sprite;
    }
}
