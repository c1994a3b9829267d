// Stand-in for the Unity engine: the KeyCode enum (Unity's values).
namespace UnityEngine
{
    public enum KeyCode { F4 = 285, F11 = 292 }
}
