/*
 * Holds a group of AnswerButtons, either already placed in the scene or spawned from AnswerGroup
 * data. It subscribes to their clicks and tracks the selected one. In single-answer mode a new
 * click unselects the previous button. With _canClickMultyAnswers, several stay selected while
 * _currentSelectedAnswer follows the last click. After each click, both selection events carry the
 * current selection, which is null after a deselect. One of the Initialize overloads must run
 * first, and each pops the buttons in one after another.
 */
using PrivaVex.Minigames.QuizBase;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaVex.Minigames.elbetia.ProcessesProperties
{
    public class AnswerGroupHolder : MonoBehaviour
    {
        [Header("Need to feel if buttons is on scene already")]
        [SerializeField] private List<AnswerButton> _onSceneButtons = new List<AnswerButton>();

        [SerializeField] private bool _canClickMultyAnswers;

        [SerializeField] private TMP_Text _groupTitle;
        [SerializeField] private Transform _container;
        [SerializeField] private AnswerButton _answerButtonPrefab;

        private AnswerButton _currentSelectedAnswer;

        private List<AnswerButton> _createdButtons = new List<AnswerButton>();

        public event Action<AnswerButton> OnAnswerButtonSelected;
        public event Action<AnswerButton, AnswerGroupHolder> OnAnswerButtonSelectedInGroup;

        public bool GroupIsActive { get; private set; }
        public AnswerButton SelectedAnswerButton => _currentSelectedAnswer;
        public int ButtonsCount => _createdButtons.Count;

        public void Initialize()
        {
            // Scene buttons keep their label text as the answer, and unlike spawned ones they are
            // not scaled to zero before Show.
            _createdButtons.AddRange(_onSceneButtons);
            foreach (var item in _createdButtons)
            {
                item.Init();
                item.OnClick += OnButtonClicked;
            }
            StartCoroutine(SpawnRoutine());
        }
        public void Initialize(AnswerGroup groupData)
        {
            // An empty title leaves the label unchanged.
            if (_groupTitle != null && groupData.GroupTitle != string.Empty)
            {
                _groupTitle.text = groupData.GroupTitle;
            }

            foreach (var item in groupData.AnswerVariants)
            {
                var buttonObject = Instantiate(_answerButtonPrefab, _container);
                buttonObject.Init(item);
                // Starting at zero scale lets SpawnRoutine's Show grow each button in.
                buttonObject.transform.localScale = Vector3.zero;
                _createdButtons.Add(buttonObject);
                buttonObject.OnClick += OnButtonClicked;
            }

            StartCoroutine(SpawnRoutine());
        }
        public void SetButtonsActivation(bool state)
        {
            foreach (var item in _createdButtons)
            {
                item.SetActiveState(state);
            }

            GroupIsActive = state;
        }
        private IEnumerator SpawnRoutine()
        {
            foreach (var item in _createdButtons)
            {
                item.Show();
                // Starts are 0.3 s apart while each Show lasts 0.5 s, so the pop-ins overlap.
                yield return new WaitForSeconds(0.3f);
            }
        }
        public void ForceSelectRightButton(List<string> answers)
        {
            foreach (var item in _createdButtons)
            {
                // Matches on exact answer text, and with several matches the last becomes current.
                // ShowButtonIsRight only colours the frame and leaves IsSelected false, so
                // GetSelectedButtons does not report these buttons.
                if (answers.Contains(item.AnswerText))
                {
                    item.ShowButtonIsRight();
                    _currentSelectedAnswer = item;
                }
            }
        }
        public void Refresh()
        {
            foreach (var item in _createdButtons)
            {
                if (item.IsSelected)
                    item.UnSelect();

                item.HideCorrectionSymbol();
            }

            _currentSelectedAnswer = null;
        }
        public void Unselect(AnswerButton btn, bool saveColor = false)
        {
            // The button is unselected keeping its background colour. The current selection is
            // cleared only when it is that same button.
            btn?.UnSelect(true);

            if (_currentSelectedAnswer == null)
                return;

            if (_currentSelectedAnswer != btn)
                return;

            _currentSelectedAnswer = null;
        }
        private void OnDestroy()
        {
            // Unsubscribing stops clicks on buttons that outlive this holder from calling back
            // into it.
            foreach (var item in _createdButtons)
            {
                item.OnClick -= OnButtonClicked;
            }
            _createdButtons.Clear();
        }
        public List<AnswerButton> GetSelectedButtons()
        {
            List<AnswerButton> selected = new List<AnswerButton>();

            foreach (var item in _createdButtons)
            {
                if (item.IsSelected)
                    selected.Add(item);
            }

            return selected;
        }
        private void OnButtonClicked(AnswerButton clickedButton)
        {
            if (clickedButton.IsSelected)
            {
                clickedButton.UnSelect();
                // In multi-answer mode other buttons may still be selected while the current one
                // is null. GetSelectedButtons reads IsSelected on every button instead.
                _currentSelectedAnswer = null;
            }
            else
            {
                if (!_canClickMultyAnswers)
                {
                    _currentSelectedAnswer?.UnSelect();
                }

                _currentSelectedAnswer = clickedButton;

                _currentSelectedAnswer.Select();
            }

            // Listeners receive null after a deselect, so they must handle a missing button.
            OnAnswerButtonSelected?.Invoke(_currentSelectedAnswer);
            OnAnswerButtonSelectedInGroup?.Invoke(_currentSelectedAnswer, this);
        }
    }
}
