// Stand-in for the Unity engine: enums of UnityEngine.Rendering.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
    public enum ReflectionProbeUsage { Off, BlendProbes }
}
