/*
 * Wires the settings panel's buttons and volume slider, toggles the panel open and closed by
 * animation, and unlocks a hidden block-selection menu after repeated clicks. Init subscribes
 * handlers only for assigned controls and resolves WebManager through CoreCL for the help buttons.
 * It then continues with the base initialization. The secret menu clones its first child button
 * once per GameManager block and then destroys that template.
 */
using System.Collections;
using PrivaVex.Managers;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using Fungus;

namespace PrivaVex.Canvases
{
	public class SettingsCanvas : CanvasCL // Центр настроек
	{
		[SerializeField] private Button[] settingsButton; // кнопка на которую можно нажать чтобы открыть или закрыть меню настроек
		[SerializeField] private Animation _animation; // анимация для нажатой кнопки
		[SerializeField] private string openAnimation; // анимация на открытие меню
		[SerializeField] private string closeAnimation; // анимация на закрытие меню
		[SerializeField] private Button restartButton; // начать трену
		[SerializeField] private Button helpButton; // помогите
		[SerializeField] private Button helpDialogButton; // помогите диалог
		[SerializeField] private AudioSource _source;
		[SerializeField] private Slider _slider;
		[SerializeField] private Button _secretMenuButton;
	    [SerializeField] private GameObject _secretMenu;
		[SerializeField] private Transform _secretMenuButtonsParent;
		
		private int clickNeededToOpenCheatMenu = 10;
	    private int currentClicks = 0;

		private bool opened;

        internal override IEnumerator Init()
		{
			foreach (var btn in settingsButton) // Привызывание события
			{
				if (btn != null) btn.onClick.AddListener(SwitchSettings);	
			}

			if (restartButton != null) restartButton.onClick.AddListener(RestartLevel);

			var webManager = (WebManager) CoreCL.Instance.GetManager(typeof(WebManager));
			if (helpButton != null) helpButton.onClick.AddListener(webManager.OpenHelpButton);
			if (helpDialogButton != null) helpDialogButton.onClick.AddListener(webManager.OpenHelpDialogButton);
			if (_secretMenuButton != null) _secretMenuButton.onClick.AddListener(OpenCheatMenu);
			if (_slider != null) _slider.onValueChanged.AddListener(SetSound);

			yield return base.Init();
		}

		private void SwitchSettings() // Кнопка срабатывает и запускает анимацию
		{
			var mainCanvasManager = (MainCanvasManager) CoreCL.Instance.GetManager(typeof(MainCanvasManager));
			// Restart is clickable only while MainCanvasManager reports an active minigame, and
			// this is re-checked on every toggle.
			if(restartButton != null)
				restartButton.interactable = mainCanvasManager.CurrentActiveMinigame != null;
			// opened starts false, so the first toggle plays openAnimation and the second plays
			// closeAnimation.
			opened = !opened;
			_animation.Play(opened ? openAnimation : closeAnimation);
		}

		private void SetSound(float value) // установка громкости
		{
			_source.volume = value;
		}

		private void RestartLevel() // Перезапуск сцены
		{
			var gm = (GameManager) CoreCL.Instance.GetManager(typeof(GameManager));
		    // SwitchSettings is the restart callback, so the panel state flips again when
		    // GameManager invokes it.
		    gm.RestartCurrentLevel(SwitchSettings);

		}

		private void OpenCheatMenu()
	    {
		    currentClicks++;
		    
		    // With the threshold at 10, clicks one to nine only count up; the tenth runs this
		    // block and hides the button that triggers it.
		    if (currentClicks >= clickNeededToOpenCheatMenu)
		    {
			    CoreCL.Instance.cheatMenuOpened = true;
				_secretMenuButton.gameObject.SetActive(false);
				_secretMenu.SetActive(true);
				
				var gm = (GameManager) CoreCL.Instance.GetManager(typeof(GameManager));
				foreach (var block in gm.blocks)
				{
					// Child 0 is the template, and each clone is appended after it, so index 0
					// stays the template throughout the loop.
					var b = Instantiate(_secretMenuButtonsParent.GetChild(0), _secretMenuButtonsParent);
					b.GetComponent<Button>().onClick.AddListener(() =>
					{
						gm.LoadSpecificBlock(block.BlockName, true, null);
					});
					b.GetComponentInChildren<TextMeshProUGUI>().text = block.BlockName;
				}
				
				// The template goes only after cloning, so an empty block list leaves no buttons.
				Destroy(_secretMenuButtonsParent.GetChild(0).gameObject);
		    }
	    }
	}
}
