/*
 * Runs on-screen conversations through Fungus say dialogs. StartDialog picks a window: a passed
 * SayDialog cast to DialogWindow, or else the one found at Init. Only the first line of a run
 * opens the canvas and the window and hooks the writer's end-of-all-dialogs event to close
 * everything. Every line that has a speaker then sets the title side and either lets
 * CharactersController move the character or zooms the current scene. _dialogActive marks an open
 * run, and StopDialogs fires the same end event to close a run early. GetDialogPositions maps a
 * scene position to a pair of anchor transforms.
 */
using System;
using System.Collections;
using PrivaVex.Data;
using Fungus;
using PrivaVex.Gameplay;
using PrivaVex.Managers;
using UnityEngine;
using UnityEngine.Events;
#pragma warning disable CS0649
#pragma warning disable CS0169

namespace PrivaVex.Canvases
{
    public class DialogCanvas : CanvasCL
    {
        [SerializeField]
        internal DialogWindow dialogWindow;
        [SerializeField]
        internal DialogScene scene;
        private SceneCanvas _sceneCanvas;
        
        internal override System.Collections.IEnumerator Init()
        {
            dialogWindow = GetComponentInChildren<DialogWindow>();
            // Kept so that calls without a SayDialog fall back to this window.
            _cachedDialogWindow = dialogWindow;
            // The scene canvas is looked up only the first time; later Init calls reuse it.
            if (_sceneCanvas == null)
            {
                var manager = (MainCanvasManager)CoreCL.Instance.GetManager(typeof(MainCanvasManager));
                _sceneCanvas = (SceneCanvas)manager.GetCanvas(typeof(SceneCanvas));
            }
            // Characters are initialised before base Init, which hides this canvas.
            CharactersController.Instance.Init();
           
            yield return base.Init();
        }

        private bool _locationDialogActive;
        private bool _dialogActive;
        private DialogWindow _cachedDialogWindow;
        /// <summary>
        /// A passed SayDialog must be a DialogWindow, or the cast throws.
        /// </summary>
        internal void ChangeCharacterBackGround(Color color, SayDialog sayDialog = null)
        {
            ((DialogWindow) (sayDialog ?? _cachedDialogWindow)).ChangeCharacterBackColor(color);
        }
        internal void StartDialog(DialogData data, Action onComplete, SayDialog sayDialog = null)
        {
            Debug.Log("START_DIALOG");
            if (sayDialog != null)
            {
                dialogWindow = (DialogWindow) sayDialog;
            }
            else
            {
                dialogWindow = _cachedDialogWindow;
            }
            // The writer comes from the chosen window, so the end listener is attached to that
            // window's event.
            var writer = dialogWindow.Writer;
            // The first line of a run passes onComplete to the window's show. Lines while a run is
            // open call it at once instead.
            if (!_dialogActive)
            {
                Show(() => { });
                _dialogActive = true;
                dialogWindow.ShowDialogWindow(onComplete);
                // The window shown here is the one hidden at the end, whichever a later line picks.
                var shownWindow = dialogWindow;
                writer.WriterEndAllDialogsEvent.AddListener(() =>
                {
                    Debug.Log("DIALOG_END");
                    shownWindow.HideDialogWindow(() => { });
                    CharactersController.Instance.ReturnLocationCharactersToDefault();
                    CharactersController.Instance.DisableAllUiCharacters();
                    if(_sceneCanvas.CurrentScene != null)
                        _sceneCanvas.CurrentScene.UnzoomScene();
                    _dialogActive = false;
                    // The listener clears the event, itself included, so the next run attaches
                    // exactly one fresh listener rather than stacking them.
                    writer.WriterEndAllDialogsEvent.RemoveAllListeners();
                    Hide(() => { });
                });
            }
            else
            {
                Debug.Log("DIALOG_IS_ACTIVE");
                onComplete();
            }
            // A character already standing in the location keeps its real side. Otherwise Right
            // and HiddenRight count as right, so HiddenLeft gives a left title.
            if (data.CharacterData != null)
            {
                bool posRight = false;
                var character = CharactersController.Instance.GetCharacter(data.CharacterData);
                if (character.IsLocationCharacterActive)
                {
                    posRight = character.IsLocationCharacterRight();
                }
                else
                {
                    posRight = data.pos == DialogScenePositions.Right ||
                               data.pos == DialogScenePositions.HiddenRight;
                }
                dialogWindow.TitlePositionChange(data.CharacterData.InGameName, data.CharacterData.CharacterColor, posRight);
                // Zooming happens only when the controller reports false for this line.
                if (!CharactersController.Instance.ControlCharacter(data))
                {
                    _sceneCanvas.CurrentScene.ZoomScene(data.CharacterData, data.zoomAmount);
                }
            }
        }
        /// <summary>
        /// Ends an open dialog run the way its last line would.
        /// </summary>
        internal void StopDialogs()
        {
            // The event is invoked on the window picked by the latest StartDialog, so it runs
            // whatever listener was attached to that window's writer.
            if (_dialogActive)
                dialogWindow.Writer.WriterEndAllDialogsEvent.Invoke();
        }

        /// <summary>
        /// Index 0 is the off-screen anchor on that side and index 1 is the target. For example,
        /// HiddenRight gives disabledRight then hiddenRight. Disabled returns two nulls, and any
        /// other value throws.
        /// </summary>
        internal Transform[] GetDialogPositions(DialogScenePositions pos)
        {
            var positions = new Transform[2];
            switch (pos)
            {
                case DialogScenePositions.Left:
                    positions[0] = scene.disabledLeft;
                    positions[1] = scene.left;
                    break;
                case DialogScenePositions.Right:
                    positions[0] = scene.disabledRight;
                    positions[1] = scene.right;
                    break;
                case DialogScenePositions.HiddenLeft:
                    positions[0] = scene.disabledLeft;
                    positions[1] = scene.hiddenLeft;
                    break;
                case DialogScenePositions.HiddenRight:
                    positions[0] = scene.disabledRight;
                    positions[1] = scene.hiddenRight;
                    break;
                case DialogScenePositions.Disabled:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(pos), pos, null);
            }
            return positions;
        }

        /// <summary>
        /// Anchor transforms for the dialog scene, assigned in the inspector.
        /// </summary>
        [Serializable]
        public struct DialogScene{
            public Transform disabledLeft;
            public Transform disabledRight;
            public Transform left;
            public Transform right;
            public Transform hiddenLeft;
            public Transform hiddenRight;
        }
    }
}
