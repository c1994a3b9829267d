// Stand-in for the Unity engine: the KeyCode enum (Unity's values).
namespace UnityEngine
{
    public enum KeyCode { E = 101, G = 103, R = 114, F4 = 285, F11 = 292, Mouse0 = 323 }
}
