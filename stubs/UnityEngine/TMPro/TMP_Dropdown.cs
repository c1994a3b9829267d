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
            public string text;
            public OptionData(string text) { this.text = text; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        List<OptionData> m_options = new List<OptionData>();
        int m_value;
        public List<OptionData> options => m_options;
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        /// <summary>Selects an option (clamped) and notifies onValueChanged when it changes.</summary>
        public int value { get => m_value; set => SetValue(value, true); }
        public void SetValueWithoutNotify(int input) => SetValue(input, false);
        void SetValue(int v, bool notify)
        {
            if (v == m_value || m_options.Count == 0) return;
            m_value = Mathf.Clamp(v, 0, m_options.Count - 1);
            if (notify) onValueChanged.Invoke(m_value);
        }

        public void AddOptions(List<string> list) { foreach (var s in list) m_options.Add(new OptionData(s)); }
        public void ClearOptions() { m_options.Clear(); m_value = 0; }
    }
}
