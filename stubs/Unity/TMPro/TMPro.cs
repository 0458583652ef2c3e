// Stand-in for TextMesh Pro: TMP_Text / TextMeshProUGUI holding their text (nothing is rendered)
// and TMP_Dropdown with its options, caption and onValueChanged raised when the value changes.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string m_text = "";

        public virtual string text
        {
            get => m_text;
            set => m_text = value ?? "";
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private TMP_Text m_CaptionText;
        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public TMP_Text captionText
        {
            get => m_CaptionText;
            set => m_CaptionText = value;
        }

        public List<OptionData> options => m_Options;
        public DropdownEvent onValueChanged => m_OnValueChanged;

        public int value
        {
            get => m_Value;
            // The value is kept as given, without Unity's clamping into the range of the options,
            // and a value outside that range leaves the caption as it was.
            set
            {
                if (m_Value == value) return;
                m_Value = value;
                if (m_CaptionText != null && value >= 0 && value < m_Options.Count) m_CaptionText.text = m_Options[value].text;
                m_OnValueChanged.Invoke(value);
            }
        }
    }
}
