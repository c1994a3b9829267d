// Stand-in for the Unity engine: TextMeshPro's input field.
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>Editable text shown in textComponent; setting text notifies onValueChanged, ending the edit notifies onEndEdit.</summary>
    public class TMP_InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public int characterLimit { get; set; }
        public bool isFocused { get; private set; }
        public TMP_Text textComponent { get; set; }
        string m_text = "";

        public string text
        {
            get => m_text;
            set { string v = Limit(value); if (v == m_text) return; SetTextWithoutNotify(v); onValueChanged.Invoke(v); }
        }
        public void SetTextWithoutNotify(string value) { m_text = Limit(value); if (textComponent != null) textComponent.text = m_text; }
        string Limit(string v) { v ??= ""; return characterLimit > 0 && v.Length > characterLimit ? v.Substring(0, characterLimit) : v; }

    }
}
