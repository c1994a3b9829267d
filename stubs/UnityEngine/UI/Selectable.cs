// Stand-in for the Unity engine: UI controls (Selectable, Button, Toggle, Slider).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Base of interactive controls.</summary>
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable { }

    public class Toggle : Selectable { }

    public class Slider : Selectable { }
}
