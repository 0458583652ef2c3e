/*
 * Fungus Say command that shows a Spine-animated character line through the dialog canvas, or
 * stops all dialogs when no character data is set. OnEnter gets the DialogCanvas from the
 * MainCanvasManager held by CoreCL and stops any voice audio still playing. It then packs the
 * character, screen position, zoom, animation name and voice clip length into a DialogData and
 * hands it to StartDialog. GetSummary builds the editor label and sets the colour that
 * GetButtonColor then returns.
 */
using Fungus;
using PrivaVex.Canvases;
using PrivaVex.Data;
using PrivaVex.Managers;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace PrivaVex.Commands
{
    [CommandInfo("CL custom commands", "Control Dialog", "Select position of Spine Model on the screen")]
    [AddComponentMenu("CLUi")]
    [ExecuteInEditMode]
    public class ControlDialog : Say
    {
        [Header("If data is not assigned dialog will be stopped")] [SerializeField]
        private CharacterData _data;

        [SerializeField] private SkeletonDataAsset _skeletonDataAsset;

        [Range(1f, 3f)] [SerializeField] private float _zoomAmount = 1.2f;

        private AnimationState _state;

        [SerializeField]
        [SpineAnimation(dataField: nameof(_skeletonDataAsset))]
        private string _animationName;

        [SerializeField] private DialogScenePositions _portraitPositions;
        [SerializeField] private bool _showCommandSettings;
        [SerializeField] private bool _isTalking;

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

            // Unity's object truth test, so a missing or destroyed CharacterData counts as unset;
            // the command then stops all dialogs and moves on without showing a line.
            if (!_data)
            {
                dialogCanvas.StopDialogs();
                Continue();
                return;
            }

            // With no voice-over clip the length passed on is 0.
            var voiceLength = voiceOverClip == null ? 0.0f : voiceOverClip.length;

            var dialogData = new DialogData
            {
                CharacterData = _data,
                pos = _portraitPositions,
                zoomAmount = _zoomAmount,
                animationName = _animationName,
                voiceClipLength = voiceLength
            };
            // base.OnEnter is the callback, so the inherited Say behaviour runs only when the
            // canvas invokes it; null is passed where the sprite variant passes setSayDialog.
            dialogCanvas.StartDialog(dialogData, base.OnEnter, null);
        }

        public override Color GetButtonColor()
        {
            return _color;
        }

        public override string GetSummary()
        {
            if (_data)
            {
                // The colour is set here as a side effect, so the button is bright green when data
                // is set and dark green when it is not.
                _color = new Color32(70, 200, 60, 255);
                // The label joins character name, animation, position and story text with "|", for
                // example "Name|idle|Pos|Hello".
                return _data.ObjectName + "|" + _animationName + "|" + _portraitPositions + "|" + storyText;
            }

            _color = new Color32(70, 150, 40, 255);
            return "Остановка диалога";
        }

        #endregion
    }
}
