// Stand-in for the Unity engine: UI graphics (Graphic, MaskableGraphic, Image, Text) and Shadow.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Base of drawable UI elements: colour and material.</summary>
    public class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public virtual Material material { get; set; }
    }

    public class MaskableGraphic : Graphic { }

    /// <summary>Shows a sprite.</summary>
    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    /// <summary>Legacy UI text.</summary>
    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
    }

    /// <summary>Drop shadow effect on a graphic.</summary>
    public class Shadow : UIBehaviour
    {
        public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
    }
}
