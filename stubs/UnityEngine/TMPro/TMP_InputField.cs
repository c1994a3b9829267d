// Stand-in for the Unity engine: TextMeshPro's input field.
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>Editable text, shown in textComponent.</summary>
    public class TMP_InputField : Selectable
    {
        public bool isFocused { get; private set; }
        public TMP_Text textComponent { get; set; }
        string m_text = "";

        public string text
        {
            get => m_text;
            set { m_text = value ?? ""; if (textComponent != null) textComponent.text = m_text; }
        }
    }
}
