/*
 * Plays a multi-frame Spine comic whenever the object is enabled, stepping a scene animation and a
 * speech-bubble animation together one frame at a time. While it runs, the game manager's
 * activeComics flag is set and the settings canvas is hidden. Both are restored either at the
 * natural end of ShowComics or by OnDisable if the object is switched off first. Update speeds up
 * both skeletons and the coroutine's own clock threefold while the left mouse button is held.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using System.Collections;
using System.Runtime.CompilerServices;
using PrivaVex;
using PrivaVex.Canvases;
using PrivaVex.Managers;

public class ComicsScene : MonoBehaviour
{
    /// <summary>
    /// Selects the animation-name set in ShowComics. Values 0 to 2 play four frames and any other
    /// value plays three.
    /// </summary>
    [SerializeField] private int classId;
    [SerializeField] private Image bg;
    [SerializeField] private SkeletonGraphic comicsSceneAnimation;
    [SerializeField] private SkeletonGraphic comicsBubbleAnimation;
    private GameManager _gameManager;
    private float _timeModifier = 1f;
    private Coroutine _comicsCoroutine;
    private void Awake()
    {
        _gameManager = (GameManager)CoreCL.Instance.GetManager(typeof(GameManager));
    }

    private void OnEnable()
    {
        // Stops a run left over from an earlier enable, so two coroutines never drive the same
        // skeletons.
        if (_comicsCoroutine != null)
            StopCoroutine(_comicsCoroutine);
        _comicsCoroutine = StartCoroutine(ShowComics());
    }

    /// <summary>
    /// A comic closed before its end gives the settings canvas back, as its end would.
    /// </summary>
    private void OnDisable()
    {
        if (!_gameManager.activeComics)
            return;
        ((SettingsCanvas)_gameManager._canvasManager.GetCanvas(typeof(SettingsCanvas))).Show(() => { });
        _gameManager.activeComics = false;
    }

    private void Update()
    {
        // The same factor feeds the Spine timeScale and the coroutine's timer, so a held button
        // shortens the animation and the wait by the same ratio.
        _timeModifier = Input.GetMouseButton(0) ? 3 : 1;

        comicsSceneAnimation.timeScale = _timeModifier;
        comicsBubbleAnimation.timeScale = _timeModifier;
    }

    private IEnumerator ShowComics()
    {
        comicsSceneAnimation.color = Color.white;
        comicsBubbleAnimation.color = Color.white;
        bg.color = Color.white;

        _gameManager.activeComics = true;
        SettingsCanvas settingsCanvas = (SettingsCanvas)_gameManager._canvasManager.GetCanvas(typeof(SettingsCanvas));
        settingsCanvas.Hide(() => { });

        string playSceneAnimation = string.Empty;
        string playBubbleAnimation = string.Empty;

        int animationId = 1;
        int frameAmounts = classId >= 0 && classId < 3 ? 4 : 3;

        while (animationId <= frameAmounts)
        {
            switch (classId)
            {
                case 0:
                    playSceneAnimation = $"1_4comics_start_scene_{animationId}";
                    playBubbleAnimation = $"1_4bubble_{animationId}scene";
                    break;
                case 1:
                    playSceneAnimation = $"5_9comics_start_scene_{animationId}";
                    playBubbleAnimation = $"5_9bubble_{animationId}scene";
                    break;
                case 2:
                    playSceneAnimation = $"10_11comics_start_scene_{animationId}";
                    playBubbleAnimation = $"10_11bubble_{animationId}scene";
                    break;
                case 3:
                    playSceneAnimation = $"{animationId}";
                    playBubbleAnimation = $"{animationId}";
                    break;
            }

            comicsSceneAnimation.AnimationState.SetAnimation(0, playSceneAnimation, false);
            comicsBubbleAnimation.AnimationState.SetAnimation(0, playBubbleAnimation, false);


            // Each frame waits for the bubble animation's duration, not the scene animation's.
            float animationLength = comicsBubbleAnimation.SkeletonData.FindAnimation(playBubbleAnimation).Duration;
            float length = 0f;
            while (length <= animationLength)
            {
                // On the last frame the wait ends early: once 94 percent has elapsed, length jumps
                // to the full duration. With a 2-second bubble the loop exits on the frame after
                // passing 1.88 s.
                if (animationId == frameAmounts && length / (animationLength / 100f) > 94f)
                    length = animationLength;
                length += Time.deltaTime * _timeModifier;
                yield return null;
            }
            animationId++;
        }

        // If the object is disabled mid-comic, OnDisable does this instead.
        settingsCanvas.Show(() => { });
        _gameManager.activeComics = false;
    }
}
