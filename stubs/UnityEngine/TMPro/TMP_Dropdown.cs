// Stand-in for the Unity engine: TextMeshPro's dropdown.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>Options list and selected index; value is kept inside 0..options.Count-1.</summary>
    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text { get; set; }
            public Sprite image { get; set; }
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(Sprite image) { this.image = image; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        List<OptionData> m_options = new List<OptionData>();
        int m_value;
        public List<OptionData> options { get => m_options; set { m_options = value ?? new List<OptionData>(); RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public TMP_Text captionText { get; set; }
        public Image captionImage { get; set; }

        /// <summary>Selects an option (clamped) and notifies onValueChanged when it changes.</summary>
        public int value { get => m_value; set => SetValue(value, true); }
        public void SetValueWithoutNotify(int input) => SetValue(input, false);
        void SetValue(int v, bool notify)
        {
            if (v == m_value || m_options.Count == 0) return;
            m_value = Mathf.Clamp(v, 0, m_options.Count - 1);
            RefreshShownValue();
            if (notify) onValueChanged.Invoke(m_value);
        }

        /// <summary>Shows the selected option's text and image in the caption.</summary>
        public void RefreshShownValue()
        {
            var d = m_options.Count > 0 ? m_options[Mathf.Clamp(m_value, 0, m_options.Count - 1)] : null;
            if (captionText != null) captionText.text = d?.text ?? "";
            if (captionImage != null) captionImage.sprite = d?.image;
        }
        public void AddOptions(List<OptionData> list) { m_options.AddRange(list); RefreshShownValue(); }
        public void AddOptions(List<string> list) { foreach (var s in list) m_options.Add(new OptionData(s)); RefreshShownValue(); }
        public void AddOptions(List<Sprite> list) { foreach (var s in list) m_options.Add(new OptionData(s)); RefreshShownValue(); }
        public void ClearOptions() { m_options.Clear(); m_value = 0; RefreshShownValue(); }
    }
}
