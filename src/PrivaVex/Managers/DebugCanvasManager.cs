/*
 * Runs a hidden debug panel that lists the flowchart blocks collected by GameManager and starts
 * the one the user picks. Repeated presses of the open button unlock the panel. The first toggle
 * builds one StartBlockButton per block. Showing the panel subscribes StartBlock to every button
 * and wires the close button to the same toggle. Hiding undoes both, so handlers are never
 * attached twice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaVex.Managers
{
    public class DebugCanvasManager : ManagerCL
    {
        [SerializeField] private Button _openPanelButton;
        [SerializeField] private Button _closePanelButton;

        [SerializeField] private GameObject _debugPanel;
        [SerializeField] private StartBlockButton _buttonPrefab;
        [SerializeField] private Transform _buttonsContainer;
        
        private bool _isShow;
        private GameManager _gameManager;
        private readonly List<StartBlockButton> _buttons = new List<StartBlockButton>();
        /// <summary>
        /// Counts unlock presses on the open button; once it reaches 10 it stays there and every
        /// further press toggles the panel.
        /// </summary>
        private int _clickCounter;

        public override System.Collections.IEnumerator Init(CoreCL core)
        {
            yield return base.Init(core);

            _gameManager = CoreCL.Instance.GetManager(typeof(GameManager)) as GameManager;
            if(_gameManager == null)
            {
                throw new Exception("No gamemanager found");
            }
            
            _openPanelButton.onClick.AddListener(ChangePanelState);
        }

        private void OnDestroy() =>
            _openPanelButton.onClick.RemoveAllListeners();

        private void ChangePanelState()
        {
            // Presses 1 to 10 only raise the counter to 10 and return; the 11th press is the first
            // that opens the panel.
            if (_clickCounter < 10)
            {
                _clickCounter++;
                return;
            }
            
            // Buttons are built once, from whatever GameManager.blocks holds at that moment; if
            // the list is still empty, nothing is built and creation is tried again on the next
            // toggle.
            if (_buttons.Count == 0)
            {
                foreach (var block in _gameManager.blocks)
                {
                    var button = Instantiate(_buttonPrefab, _buttonsContainer);
                    button.Init(block.BlockName);
                    _buttons.Add(button);
                }
            }
            
            _isShow = !_isShow;

            if (_isShow)
            {
                ShowDebugPanel();
            }
            else
            {
                HideDebugPanel();
            }
            
        }
        private void ShowDebugPanel()
        {
            _debugPanel.SetActive(true);
            SubscribeToButtons();
        }

        private void HideDebugPanel()
        {
            UnSubscribeFromButtons();
            _debugPanel.SetActive(false);
        }

        /// <summary>
        /// The close button gets the same toggle handler, so closing goes through the same
        /// show/hide path as opening.
        /// </summary>
        private void SubscribeToButtons()
        {
            foreach (var button in _buttons)
            {
                button.OnBlockButtonPressed += StartBlock;
            }
            
            _closePanelButton.onClick.AddListener(ChangePanelState);
        }

        /// <summary>
        /// Starts the chosen block with stopBlocks set, so every other listed block is stopped. It
        /// then toggles, which hides the panel and drops the subscriptions.
        /// </summary>
        private void StartBlock(string blockName)
        {
            _gameManager.LoadSpecificBlock(blockName,true);
            ChangePanelState();
        }
        void UnSubscribeFromButtons()
        {
            foreach (var button in _buttons)
            {
                button.OnBlockButtonPressed -= StartBlock;
            }
            
            // RemoveAllListeners clears every close-button handler, including any added outside
            // this class.
            _closePanelButton.onClick.RemoveAllListeners();
        }
    }
}
