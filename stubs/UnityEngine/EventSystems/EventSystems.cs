// Stand-in for the Unity engine: UnityEngine.EventSystems (pointer data, handler interfaces, UIBehaviour).
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    /// <summary>Pointer event data handed to handlers; the host makes it.</summary>
    public class PointerEventData { }

    /// <summary>Base of UI components.</summary>
    public class UIBehaviour : MonoBehaviour { }
}
