// Stand-in for the Unity engine: inspector and serialization attributes.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's, this PropertyAttribute is not abstract and has no order property.
    /// </summary>
    public class PropertyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
}
