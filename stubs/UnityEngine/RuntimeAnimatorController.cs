// Stand-in for the Unity engine: RuntimeAnimatorController, an animation controller asset (data holder).
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }
}
