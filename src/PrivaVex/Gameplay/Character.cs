/*
 * Drives one dialogue character in two forms: a portrait spawned from the character's prefab and
 * moved between dialog canvas anchors, and a location character whose Spine graphic is tinted and
 * scaled in place. Init must run first, because it stores the data and finds the canvas whose
 * anchors DisableUiCharacter uses. ShowUiCharacter spawns or reuses the portrait, eases it to a
 * new anchor and colour when the position changes, and picks a lip-sync or idle animation.
 * DisableUiCharacter slides the portrait off and destroys it. The location side needs
 * EnableLocationCharacter first. Each eased property has one coroutine handle, and a new call
 * stops the older coroutine before starting.
 */
using System;
using System.Collections;
using PrivaVex.Canvases;
using PrivaVex.Data;
using PrivaVex.Managers;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaVex.Gameplay
{
    public class Character : MonoBehaviour
    {
        internal CharacterData CharacterData;
        
        private DialogCanvas _dialogCanvas;
        
        private static readonly Color ActiveColor = Color.white;
        /// <summary>
        /// Dark tint at 70% opacity that a portrait gets on spawn and fades back to when its
        /// position becomes Disabled.
        /// </summary>
        private static readonly Color OnSpawnColor = new(0f, 0f, 0f, 0.7f);
        /// <summary>
        /// Grey tint used for the HiddenLeft and HiddenRight positions.
        /// </summary>
        private static readonly Color FadedColor = new(0.5f, 0.5f, 0.5f, 1f);
        
        private CharacterUi _activeUiCharacter;
        private CharacterLocation _activeLocationCharacter;
        
        private SkeletonGraphic _graphic;
        private SkeletonGraphic _locationGraphic;
        
        private Image _characterImage;
        private Vector3 _locationGraphicInitScale;
        /// <summary>
        /// Multiplies the scale captured by EnableLocationCharacter while the location character
        /// speaks. With an initial scale of (1, 1, 1), ShowLocationCharacter eases toward (1.03,
        /// 1.03, 1.03).
        /// </summary>
        private const float LocationGraphicTalkingScaleModifier = 1.03f;
        private const float LocationGraphicFadedScaleModifier = 0.97f;

        /// <summary>
        /// Position the portrait was last shown at. It starts as Disabled, and ShowUiCharacter
        /// moves and recolours the portrait only when the requested position differs from it.
        /// </summary>
        internal DialogScenePositions CurrentPos;

        internal bool IsLocationCharacterActive;
        internal bool uiCharacterIsActive = false;

        /// <summary>
        /// Shared by every eased transition. Each loop adds deltaTime times this value until the
        /// total reaches this value, so a transition lasts about one second whatever the setting;
        /// the setting mainly sharpens the easing. At 0 the loops are skipped and only the final
        /// assignments, where present, apply.
        /// </summary>
        [Range(0f, 10f)]
        [SerializeField] 
        private float _animationSpeed = 2f;

        /// <summary>
        /// One handle per eased property. Each new transition stops the running one, so two
        /// coroutines of this class don't write the same value at once.
        /// </summary>
        private Coroutine _transformCoroutine;
        private Coroutine _showHideCoroutine;
        private Coroutine _locationShowHideCoroutine;
        
        /// <summary>
        /// Must run before the other methods. It names the GameObject after the data and looks up
        /// the dialog canvas through CoreCL's managers.
        /// </summary>
        internal void Init(CharacterData data)
        {
            CharacterData = data;
            name = CharacterData.ObjectName;

            CurrentPos = DialogScenePositions.Disabled;

            var mainCanvasManager = (MainCanvasManager)CoreCL.Instance.GetManager(typeof(MainCanvasManager));
            _dialogCanvas = (DialogCanvas)mainCanvasManager.GetCanvas(typeof(DialogCanvas));
        }

        internal void ShowUiCharacter(DialogData dialogData, Transform trFrom, Transform trTo)
        {
            // Spawns only when no portrait exists. The new portrait sits at trFrom and is parented
            // under it, so with a different trTo the position coroutine below slides it in from
            // there.
            if (_activeUiCharacter == null)
            {
                _activeUiCharacter = Instantiate(CharacterData.ObjectPrefab, trFrom.position,
                    Quaternion.identity, trFrom).GetComponent<CharacterUi>();

                // Left-side positions mirror the portrait by setting x scale to -1.
                if (dialogData.pos is DialogScenePositions.Left or DialogScenePositions.HiddenLeft)
                {
                    _activeUiCharacter.transform.localScale = new Vector3(-1, 1, 1);
                }
                else
                {
                    _activeUiCharacter.transform.localScale = Vector3.one;
                }
                
                // A portrait is either a Spine SkeletonGraphic or a plain Image, and
                // _characterImage is set only in the second case. Both start in the spawn tint so
                // the colour coroutine can fade them in.
                if (_activeUiCharacter.GetComponentInChildren<SkeletonGraphic>() != null)
                {
                    _graphic = _activeUiCharacter.GetComponentInChildren<SkeletonGraphic>();
                    _graphic.color = OnSpawnColor;
                }
                else
                {
                    _characterImage = _activeUiCharacter.GetComponentInChildren<Image>();
                    _characterImage.color = OnSpawnColor;
                }

                uiCharacterIsActive = true;
            }
            
            // A portrait still sliding out after DisableUiCharacter is reused here. The flag is
            // set again, and because CurrentPos is then Disabled, any other requested position
            // runs the move below, which stops the pending destroy.
            if (_activeUiCharacter != null && !uiCharacterIsActive)
            {
                uiCharacterIsActive = true;
            }

            // Sprite swaps apply only to Image portraits, and only when the line supplies a
            // sprite.
            if (_characterImage != null && dialogData.sprite != null)
            {
                _characterImage.sprite = dialogData.sprite;
            }
            
            // Consecutive lines from the same position skip the move and colour change, so a
            // running easing is not restarted.
            if (dialogData.pos != CurrentPos)
            {
                Vector3 targetScale;

                if (dialogData.pos is DialogScenePositions.Left or DialogScenePositions.HiddenLeft)
                {
                    targetScale = new Vector3(-1, 1, 1);
                }
                else
                {
                    targetScale = Vector3.one;
                }
                
                // Both coroutines ease from the transform's current values, so after stopping the
                // old one the new one continues from wherever the old one left off.
                if (_transformCoroutine != null)
                {
                    StopCoroutine(_transformCoroutine);
                }
                _transformCoroutine = StartCoroutine(AnimateUiCharacterPosition(trTo, targetScale, () => { }));

                if (_showHideCoroutine != null)
                {
                    StopCoroutine(_showHideCoroutine);
                }
                _showHideCoroutine = StartCoroutine(AnimateUiCharacterColor(dialogData.pos));
            }

            Debug.Log(dialogData.animationName);
            // A missing animation name falls back to the character's lip-sync animation. For a
            // voiced line, idle is queued to start voiceClipLength seconds later, so a 3.5 s clip
            // gives 3.5 s of lip-sync. An unvoiced named line keeps looping with no idle queued.
            // Image portraits get no animation.
            if (dialogData.animationName != string.Empty)
            {
                if (_graphic != null && dialogData.voiceClipLength > 0)
                {
                    _graphic.AnimationState.SetAnimation(0, 
                        _graphic.SkeletonData.FindAnimation(dialogData.animationName) != null ?
                            dialogData.animationName : CharacterData.FallbackLipsyncAnimation, true);
                    _graphic.AnimationState.AddAnimation(0, 
                        CharacterData.FallBackIdleAnimation,  true, dialogData.voiceClipLength);
                }
                else if (_graphic != null)
                {
                    _graphic.AnimationState.SetAnimation(0, 
                        _graphic.SkeletonData.FindAnimation(dialogData.animationName) != null ?
                            dialogData.animationName : CharacterData.FallbackLipsyncAnimation, true);
                }
            }
            else
            {
                // A line with no animation name still plays the lookup result, which is the
                // fallback lip-sync unless the skeleton has a match, and idle is queued 5 seconds
                // later.
                if (_graphic != null)
                {
                    _graphic.AnimationState.SetAnimation(0, 
                        _graphic.SkeletonData.FindAnimation(dialogData.animationName) != null ?
                            dialogData.animationName : CharacterData.FallbackLipsyncAnimation, true);
                    _graphic.AnimationState.AddAnimation(0, 
                        CharacterData.FallBackIdleAnimation,  true, 5f);
                }
            }
            
            // Recorded last so the comparison above sees the previous position.
            CurrentPos = dialogData.pos;
        }

        /// <summary>
        /// Slides the portrait to the off-screen anchor on its current side, fades it to the spawn
        /// tint, and destroys it when the slide ends. If CurrentPos is already Disabled, the target
        /// stays this object's own transform.
        /// </summary>
        internal void DisableUiCharacter()
        {
            uiCharacterIsActive = false;
            
            if (_showHideCoroutine != null)
            {
                StopCoroutine(_showHideCoroutine);
            }

            if (_transformCoroutine != null)
            {
                StopCoroutine(_transformCoroutine);
            }

            Transform tr = transform;
            
            if (CurrentPos is DialogScenePositions.Left or DialogScenePositions.HiddenLeft)
            {
                CurrentPos = DialogScenePositions.Disabled;
                tr = _dialogCanvas.scene.disabledLeft;
            }

            if (CurrentPos is DialogScenePositions.Right or DialogScenePositions.HiddenRight)
            {
                CurrentPos = DialogScenePositions.Disabled;
                tr = _dialogCanvas.scene.disabledRight;
            }

            // CurrentPos is Disabled at this point for either side, so the colour eases to
            // OnSpawnColor.
            _showHideCoroutine = StartCoroutine(AnimateUiCharacterColor(CurrentPos));

            if (_activeUiCharacter != null)
            {
                // Keeps the current scale so sliding out doesn't flip the portrait. The destroy
                // runs only if this coroutine finishes, so a later ShowUiCharacter that stops it
                // keeps the portrait.
                _transformCoroutine = StartCoroutine(AnimateUiCharacterPosition(tr, 
                    _activeUiCharacter.transform.localScale, 
                    () => Destroy(_activeUiCharacter.gameObject)));
            }

            if (_graphic != null)
            {
                // Switches to idle only when another animation is playing, because SetAnimation
                // would restart an idle loop that is already running.
                if (_graphic.AnimationState.GetCurrent(0).Animation.Name != CharacterData.FallBackIdleAnimation)
                {
                    _graphic.AnimationState.SetAnimation(0, CharacterData.FallBackIdleAnimation, true);
                }
            }
        }

        /// <summary>
        /// Has no effect until EnableLocationCharacter has registered a character.
        /// </summary>
        internal void ShowLocationCharacter(DialogData data)
        {
            if (_activeLocationCharacter == null)
            {
                return;
            }
            
            var targetScale = _locationGraphicInitScale * LocationGraphicTalkingScaleModifier;

            if (_locationShowHideCoroutine != null)
            {
                StopCoroutine(_locationShowHideCoroutine);
            }
            // The tint-and-scale coroutine starts before the animation checks, so the character
            // brightens even when the early return below skips the animation change.
            _locationShowHideCoroutine = StartCoroutine(CharacterAnimateOn());
            
            if (data.animationName != string.Empty)
            {
                // If the same animation is already playing, it keeps running instead of
                // restarting.
                if (_locationGraphic.AnimationState.GetCurrent(0).Animation.Name == data.animationName)
                {
                    return;
                }
                
                if (data.voiceClipLength > 0)
                {
                    _locationGraphic.AnimationState.SetAnimation(0, 
                        _locationGraphic.SkeletonData.FindAnimation(data.animationName) != null ?
                            data.animationName : CharacterData.FallbackLipsyncAnimation, true);
                    _locationGraphic.AnimationState.AddAnimation(0, 
                        CharacterData.FallBackIdleAnimation,  true, data.voiceClipLength);
                }
                else
                {
                    _locationGraphic.AnimationState.SetAnimation(0, 
                        _locationGraphic.SkeletonData.FindAnimation(data.animationName) != null ?
                            data.animationName : CharacterData.FallbackLipsyncAnimation, true);
                }
            }
            else
            {
                _locationGraphic.AnimationState.SetAnimation(0, 
                    _locationGraphic.SkeletonData.FindAnimation(data.animationName) != null ?
                        data.animationName : CharacterData.FallbackLipsyncAnimation, true);
                _locationGraphic.AnimationState.AddAnimation(0, 
                    CharacterData.FallBackIdleAnimation, true, 5f);
            }

            // Eases colour to white and scale to the talking scale. Unlike the portrait coroutines
            // it has no final assignment, and it stops early if DisableLocationCharacter clears
            // the graphic.
            IEnumerator CharacterAnimateOn()
            {
                var timeElapsed = 0f;
                while (timeElapsed < _animationSpeed)
                {
                    if (_locationGraphic == null)
                    {
                        break;
                    }

                    var color = _locationGraphic.color;
                    color = Color.Lerp(color, ActiveColor, timeElapsed * Time.deltaTime * _animationSpeed);
                    _locationGraphic.color = color;
                    
                    _locationGraphic.transform.localScale = 
                        Vector3.Lerp(_locationGraphic.transform.localScale, 
                            targetScale, timeElapsed * Time.deltaTime * _animationSpeed);
                    
                    timeElapsed += Time.deltaTime * _animationSpeed;
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        /// <summary>
        /// Records the location character and its initial scale, which the later scale targets are
        /// based on. Calling this again while the graphic is enlarged would make that enlarged
        /// scale the new base.
        /// </summary>
        internal void EnableLocationCharacter(CharacterLocation character)
        {
            _activeLocationCharacter = character;
            _locationGraphic = _activeLocationCharacter.GetComponentInChildren<SkeletonGraphic>();
            _locationGraphicInitScale = _locationGraphic.transform.localScale;
            IsLocationCharacterActive = true;
        }

        /// <summary>
        /// Plays the animation once, with loop set to false, and queues idle to start 5 seconds
        /// later.
        /// </summary>
        internal void ChangeLocationCharacterAnimation(string animationName)
        {
            _activeLocationCharacter._graphic.AnimationState.SetAnimation(0, animationName, false);
            _activeLocationCharacter._graphic.AnimationState.AddAnimation(0, CharacterData.FallBackIdleAnimation, true, 5f);
        }

        /// <summary>
        /// SetParent keeps the world position, so the local position becomes the offset from the
        /// new anchor, and easing it to zero slides the portrait onto that anchor. Example: with
        /// _animationSpeed 2 at 60 fps, the blend factor is timeElapsed × 0.033, rising from 0 to
        /// about 0.067, so each frame covers a growing share of the remaining distance.
        /// </summary>
        private IEnumerator AnimateUiCharacterPosition(Transform parent, Vector3 targetScale, System.Action onComplete)
        {
            if (_activeUiCharacter == null)
            {
                yield break;
            }
            
            _activeUiCharacter.transform.SetParent(parent);

            var timeElapsed = 0f;
            while (timeElapsed < _animationSpeed)
            {
                _activeUiCharacter.transform.localPosition = 
                    Vector3.Lerp(_activeUiCharacter.transform.localPosition, 
                        Vector3.zero, 
                       timeElapsed * Time.deltaTime * _animationSpeed);
                
                _activeUiCharacter.transform.localScale = 
                    Vector3.Lerp(_activeUiCharacter.transform.localScale, 
                        targetScale, 
                        timeElapsed * Time.deltaTime * _animationSpeed);
                
                timeElapsed += Time.deltaTime * _animationSpeed;
                yield return new WaitForEndOfFrame();
            }

            // The easing stops short of the anchor, so the slide ends on it.
            _activeUiCharacter.transform.localPosition = Vector3.zero;
            _activeUiCharacter.transform.localScale = targetScale;
            onComplete();
        }

        private IEnumerator AnimateUiCharacterColor(DialogScenePositions pos)
        {
            if (_activeUiCharacter == null)
            {
                yield break;
            }
            
            // Disabled maps back to the spawn tint, speaking positions map to white, and hidden
            // positions map to grey. Any other value throws inside the coroutine.
            Color endColor = pos switch
            {
                DialogScenePositions.Disabled => OnSpawnColor,
                DialogScenePositions.Left => ActiveColor,
                DialogScenePositions.Right => ActiveColor,
                DialogScenePositions.HiddenLeft => FadedColor,
                DialogScenePositions.HiddenRight => FadedColor,
                _ => throw new ArgumentOutOfRangeException(nameof(pos), pos, null)
            };

            var timeElapsed = 0f;
            while (timeElapsed < _animationSpeed)
            {
                // The colour is read back each frame from whichever renderer exists, so an
                // interrupted fade continues from its current colour.
                var color = _graphic != null ? _graphic.color : _characterImage.color;
                color = Color.Lerp(color, endColor, timeElapsed * Time.deltaTime * _animationSpeed);

                if (_graphic != null)
                {
                    _graphic.color = color;
                }
                else
                {
                    _characterImage.color = color;
                }
                
                timeElapsed += Time.deltaTime * _animationSpeed;
                yield return new WaitForEndOfFrame();
            }

            if (_graphic != null)
            {
                _graphic.color = endColor;
            }
            else
            {
                _characterImage.color = endColor;
            }
        }

        /// <summary>
        /// Clears state only when the given character is the registered one, so a call for another
        /// character leaves the current one in place.
        /// </summary>
        internal void DisableLocationCharacter(CharacterLocation character)
        {
            if (_activeLocationCharacter != character)
            {
                return;
            }
            
            _activeLocationCharacter = null;
            _locationGraphic = null;
            _locationGraphicInitScale = Vector3.zero;
            IsLocationCharacterActive = false;
        }

        /// <summary>
        /// Eases the location character back to white and its initial scale, and switches it to
        /// idle if it isn't idle already.
        /// </summary>
        internal void ReturnLocationCharacterToDefault()
        {
            if (_activeLocationCharacter != null)
            {
                var targetScale = _locationGraphicInitScale;
                
                if (_activeLocationCharacter._graphic.AnimationState.GetCurrent(0).Animation.Name != CharacterData.FallBackIdleAnimation)
                {
                    _activeLocationCharacter._graphic.AnimationState.SetAnimation(0, CharacterData.FallBackIdleAnimation, true);
                }
                
                if (_locationShowHideCoroutine != null)
                {
                    StopCoroutine(_locationShowHideCoroutine);
                }
                _locationShowHideCoroutine = StartCoroutine(CharacterAnimateOff());

                IEnumerator CharacterAnimateOff()
                {
                    var timeElapsed = 0f;
                    while (timeElapsed < _animationSpeed)
                    {
                        if (_locationGraphic == null)
                        {
                            break;
                        }
                        
                        var color = _locationGraphic.color;
                        color = Color.Lerp(color, ActiveColor, timeElapsed * Time.deltaTime * _animationSpeed);
                        _locationGraphic.color = color;

                        _locationGraphic.transform.localScale = 
                            Vector3.Lerp(_locationGraphic.transform.localScale, 
                                targetScale, timeElapsed * Time.deltaTime * _animationSpeed);
                    
                        timeElapsed += Time.deltaTime * _animationSpeed;
                        yield return new WaitForEndOfFrame();
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same idle switch as the hide and return methods, with no easing.
        /// </summary>
        internal void StopLocationCharacter()
        {
            if (_activeLocationCharacter._graphic.AnimationState.GetCurrent(0).Animation.Name != CharacterData.FallBackIdleAnimation)
            {
                _activeLocationCharacter._graphic.AnimationState.SetAnimation(0, CharacterData.FallBackIdleAnimation, true);
            }
        }
        
        /// <summary>
        /// Fades toward transparent grey without changing scale. Does nothing when no character is
        /// registered.
        /// </summary>
        internal void HideLocationCharacter()
        {
            if (_activeLocationCharacter == null)
            {
                return;
            }
            
            if (_activeLocationCharacter._graphic.AnimationState.GetCurrent(0).Animation.Name != CharacterData.FallBackIdleAnimation)
            {
                _activeLocationCharacter._graphic.AnimationState.SetAnimation(0, CharacterData.FallBackIdleAnimation, true);
            }

            if (_locationShowHideCoroutine != null)
            {
                StopCoroutine(_locationShowHideCoroutine);
            }
            _locationShowHideCoroutine = StartCoroutine(HideCharacterAnimation());

            IEnumerator HideCharacterAnimation()
            {
                var timeElapsed = 0f;
                while (timeElapsed < _animationSpeed)
                {
                    if (_locationGraphic == null)
                    {
                        break;
                    }
                    
                    var color = _locationGraphic.color;
                    color = Color.Lerp(color, new Color(0.5f, 0.5f, 0.5f, 0f), timeElapsed * Time.deltaTime * _animationSpeed);
                    _locationGraphic.color = color;
                    
                    timeElapsed += Time.deltaTime * _animationSpeed;
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        /// <summary>
        /// Returns the registered character's pivot, or Vector2.zero when none is registered.
        /// </summary>
        internal Vector2 GetLocationCharacterPosition()
        {
            if (_activeLocationCharacter != null)
            {
                return _activeLocationCharacter.GetPivotPosition();
            }

            return Vector2.zero;
        }

        internal bool isCharacterLookLeft = true;

        internal bool IsLocationCharacterRight()
        {
            if (_activeLocationCharacter != null)
            {
                // Right means a positive x from GetXPosition; with no location character the
                // result is false.
                return _activeLocationCharacter.GetXPosition() > 0;
            }

            return false;
        }
    }
}
