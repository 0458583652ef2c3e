/*
 * Handles the final screen's restart and exit buttons through the GameManager fetched in Awake.
 * Either press first clears the listeners on both buttons, so only one action runs, and resets
 * totalStars to zero. Exit then sets SelectedClass and sends "OpenCertificate". Restart plays the
 * disappear animation and sends "LoadGame".
 */
using PrivaVex.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaVex.Gameplay
{
    public class FinalScreen : MonoBehaviour
    {

        #region Variables

        [SerializeField] private Button _restartButton;
        [SerializeField] private Button _exitButton;
        [SerializeField] private Animation _animation;
        private GameManager _gm;

        #endregion Variables

        #region Methods
        void Awake()
        {
            _gm = (GameManager)CoreCL.Instance.GetManager(typeof(GameManager));
            _restartButton.onClick.AddListener(RestartGame);
            _exitButton.onClick.AddListener(ExitGame);
        }

        void Unsubscribe()
        {
            _restartButton.onClick.RemoveAllListeners();
            _exitButton.onClick.RemoveAllListeners();
        }

        private void ExitGame()
        {
            Unsubscribe();
            _gm.totalStars = 0;
            _gm.SetFungusVariable("SelectedClass", TrainerNames.classSelector.ToString(), null);
            _gm.SendFungusMessage("OpenCertificate");
        }

        private void RestartGame()
        {
            Unsubscribe();
            _animation.Play("FinalWindowDissappear");
            _gm.totalStars = 0;
            _gm.SendFungusMessage("LoadGame");
        }

        #endregion Methods
    }
}
