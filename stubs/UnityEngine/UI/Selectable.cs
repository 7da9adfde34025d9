// Stand-in for Unity's UnityEngine.UI controls (Selectable, Button, InputField, Dropdown); the engine is not available here.
// A host drives them as a touch would: button.onClick.Invoke(), inputField.text = "...", dropdown.value = i.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        bool m_Interactable = true;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
    }

    public class InputField : Selectable
    {
        string m_Text = string.Empty;
        Text m_TextComponent;

        // The Text that shows what was typed.
        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; UpdateLabel(); } }

        /// <summary>
        /// Setting text here only stores it and updates the label, while Unity's InputField also
        /// raises onValueChanged, so a listener on that event is never called in this stub.
        /// </summary>
        public string text { get { return m_Text; } set { m_Text = value ?? string.Empty; UpdateLabel(); } }

        void UpdateLabel() { if (m_TextComponent != null) m_TextComponent.text = m_Text; }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        List<OptionData> m_Options = new List<OptionData>();
        DropdownEvent m_OnValueChanged = new DropdownEvent();
        int m_Value;

        public Text captionText { get; set; }
        public List<OptionData> options { get { return m_Options; } set { m_Options = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        // Clamped to the options; a change shows the option and raises onValueChanged.
        public int value {
            get { return m_Value; }
            set {
                int clamped = Math.Max(0, Math.Min(value, m_Options.Count - 1));
                if (clamped == m_Value) return;
                m_Value = clamped;
                RefreshShownValue();
                m_OnValueChanged.Invoke(m_Value);
            }
        }

        public void RefreshShownValue() {
            if (captionText != null) captionText.text = m_Value < m_Options.Count ? m_Options[m_Value].text : string.Empty;
        }

        public void AddOptions(List<OptionData> options) { m_Options.AddRange(options); RefreshShownValue(); }

        public void ClearOptions() { m_Options.Clear(); m_Value = 0; RefreshShownValue(); }
    }
}
