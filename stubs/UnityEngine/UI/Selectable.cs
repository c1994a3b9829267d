// Stand-in for the Unity engine: UI controls (Selectable, Button, Toggle, Slider).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Base of interactive controls.</summary>
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public bool IsInteractable() => interactable && isActiveAndEnabled;
    }

    /// <summary>Clickable button: a click invokes onClick.</summary>
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        public void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) onClick.Invoke(); }
    }

    /// <summary>On/off switch; setting isOn invokes onValueChanged when it changes.</summary>
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        bool m_isOn = true;
        public bool isOn { get => m_isOn; set { if (m_isOn == value) return; m_isOn = value; onValueChanged.Invoke(value); } }
        public void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) isOn = !isOn; }
    }

    /// <summary>Value between minValue and maxValue; setting it clamps and notifies.</summary>
    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        float m_value, m_min, m_max = 1f;
        public bool wholeNumbers { get; set; }
        float Fix(float v) { v = Mathf.Clamp(v, m_min, m_max); return wholeNumbers ? Mathf.Round(v) : v; }
        public float value
        {
            get => wholeNumbers ? Mathf.Round(m_value) : m_value;
            set { float v = Fix(value); if (v == m_value) return; m_value = v; onValueChanged.Invoke(v); }
        }
        public void SetValueWithoutNotify(float v) => m_value = Fix(v);
    }
}
