/*
 * One-shot rules popup: pressing close plays the main parent's show clip and deactivates this
 * window. The listener is removed on that press and Awake runs once per object, so after
 * reactivation the button does nothing.
 */
using PrivaVex.Gameplay;
using UnityEngine;
using UnityEngine.UI;
#pragma warning disable CS0649
#pragma warning disable CS0169

namespace PrivaVex.Canvases
{
    public class LabyrinthRulesWindow : MonoBehaviour
    {
        [SerializeField]
        private Animation _mainParentAnimation;
        [SerializeField]
        private Button _closeButton;
        
        private void Awake()
        {
            _closeButton.onClick.AddListener(OnButtonPressed);
        }

        private void OnButtonPressed()
        {
            _closeButton.onClick.RemoveAllListeners();
            _mainParentAnimation.Play("MainParentShowAnimation");
            gameObject.SetActive(false);
        }
    }
}
