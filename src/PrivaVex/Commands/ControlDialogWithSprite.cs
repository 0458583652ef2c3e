/*
 * Fungus Say command that shows a character line with a still sprite instead of a Spine animation,
 * or stops all dialogs when no character data is set. OnEnter stops any voice audio still playing
 * and reads the voice clip length, which is 0 with no clip. It can recolour the character
 * background, then passes a DialogData holding character, position, zoom, sprite and voice length
 * to the dialog canvas. GetSummary builds the editor label and picks the colour that
 * GetButtonColor returns.
 */
using Fungus;
using PrivaVex.Canvases;
using PrivaVex.Data;
using PrivaVex.Managers;
using UnityEngine;

namespace PrivaVex.Commands
{
    [CommandInfo("CL custom commands", "Control Dialog with sprite", "Select position of Sprite Model on the screen")]
    [AddComponentMenu("CLUi")]
    [ExecuteInEditMode]
    public class ControlDialogWithSprite : Say
    {
        [Header("If data is not assigned dialog will be stopped")] [SerializeField]
        private CharacterData _data;

        [SerializeField] private Sprite _sprite;

        [Range(1f, 3f)] [SerializeField] private float _zoomAmount = 1.2f;
        [SerializeField] private DialogScenePositions _portraitPositions;
        [SerializeField] private bool _showCommandSettings;
        [SerializeField] private bool _isTalking;
        [SerializeField] private bool _controlBackColor;
        [SerializeField] private Color _characterBackColor;

        private Color32 _color = new(70, 150, 40, 255);

        #region Overrides of Command

        public override void OnEnter()
        {
            var dialogCanvas =
                (DialogCanvas)((MainCanvasManager)CoreCL.Instance.GetManager(typeof(MainCanvasManager)))
                .GetCanvas(typeof(DialogCanvas));
            if (WriterAudio.TargetAudioSource != null)
            {
                WriterAudio.TargetAudioSource.Stop();
            }

            // A missing CharacterData stops every dialog and continues the block at once.
            if (!_data)
            {
                dialogCanvas.StopDialogs();
                Continue();
                return;
            }

            var voiceLength = voiceOverClip == null ? 0.0f : voiceOverClip.length;

            var dialogData = new DialogData
            {
                CharacterData = _data,
                pos = _portraitPositions,
                zoomAmount = _zoomAmount,
                voiceClipLength = voiceLength,
                sprite = _sprite
            };

            // The background is recoloured before StartDialog, and only when _controlBackColor is
            // ticked; otherwise the current colour is kept.
            if (_controlBackColor)
            {
                dialogCanvas.ChangeCharacterBackGround(_characterBackColor, setSayDialog);
            }

            // base.OnEnter runs only when the canvas invokes it, and the inspector's setSayDialog
            // is forwarded so the canvas can use that dialog.
            dialogCanvas.StartDialog(dialogData, base.OnEnter, setSayDialog);
        }

        public override Color GetButtonColor()
        {
            return _color;
        }

        public override string GetSummary()
        {
            if (_data)
            {
                _color = new Color32(70, 200, 60, 255);
                // The "||" leaves an empty slot where ControlDialog puts the animation name, for
                // example "Name||Pos|Hello".
                return _data.ObjectName + "||" + _portraitPositions + "|" + storyText;
            }

            _color = new Color32(70, 150, 40, 255);
            return "Остановка диалога";
        }

        #endregion
    }
}
