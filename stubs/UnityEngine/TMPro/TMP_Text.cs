// Stand-in for the Unity engine: TextMeshPro text components (TMP_Text, TextMeshPro, TextMeshProUGUI).
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>Base of TextMeshPro texts: the string and its size (colour from Graphic).</summary>
    public class TMP_Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public float fontSize { get; set; } = 36f;
    }

    /// <summary>Text in the 3D world.</summary>
    public class TextMeshPro : TMP_Text { }

    /// <summary>Text on a UI canvas.</summary>
    public class TextMeshProUGUI : TMP_Text { }
}
