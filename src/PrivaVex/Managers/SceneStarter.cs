/*
 * Gives each of three buttons a trainer name. A click writes that name to the SelectedClass Fungus
 * variable, sends LoadGame and disables all three buttons, so only one choice goes through.
 * ScreenOrientationChangeObserver compares Screen.orientation with the last value it saw on each
 * Check call and raises a static event when the orientation differs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaVex.Managers
{
    public class SceneStarter : MonoBehaviour
    {
        [SerializeField] private Button _juniorButton;
        [SerializeField] private TrainerNames _juniorName;

        [SerializeField] private Button _middleButton;
        [SerializeField] private TrainerNames _middleName;

        [SerializeField] private Button _seniorButton;
        [SerializeField] private TrainerNames _seniorName;

        private void Awake()
        {
            // The lambdas read the serialized names when clicked, not when Awake runs.
            _juniorButton.onClick.AddListener(() => LoadScene(_juniorName.ToString()));
            _middleButton.onClick.AddListener(() => LoadScene(_middleName.ToString()));
            _seniorButton.onClick.AddListener(() => LoadScene(_seniorName.ToString()));
        }

        private void LoadScene(string className)
        {
            // Buttons are disabled before the Fungus calls, so a second click cannot send another
            // LoadGame.
            TurnOffButtons();
            GameManager gameManager = (GameManager)CoreCL.Instance.GetManager(typeof(GameManager));
            gameManager.SetFungusVariable("SelectedClass",className);
            gameManager.SendFungusMessage("LoadGame");
        }

        private void TurnOffButtons()
        {
            _juniorButton.interactable = false;
            _middleButton.interactable = false;
            _seniorButton.interactable = false;
        }
    }

    public class ScreenOrientationChangeObserver
    {
        /// <summary>
        /// Static, so subscribers hear changes found by any observer instance.
        /// </summary>
        public static event Action<ScreenOrientation> OnScreenOrientationChanged;

        private ScreenOrientation lastOrientation;

        /// <summary>
        /// With the default Unknown, the first Check raises the event unless Screen.orientation
        /// also reports Unknown.
        /// </summary>
        public ScreenOrientationChangeObserver(ScreenOrientation startOrientation = ScreenOrientation.Unknown)
        {
            lastOrientation = startOrientation;
        }

        public void Check()
        {
            if (Screen.orientation != lastOrientation)
            {
                Debug.Log($"Screen orientation {lastOrientation} is changed to {Screen.orientation}");
                lastOrientation = Screen.orientation;
                OnScreenOrientationChanged?.Invoke(lastOrientation);
            }
        }
    }
}
