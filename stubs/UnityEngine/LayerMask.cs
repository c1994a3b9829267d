// Stand-in for the Unity engine: LayerMask, a bit mask of layers.
using System;

namespace UnityEngine
{
    /// <summary>Bit mask of the 32 layers; converts implicitly to and from int.</summary>
    [Serializable]
    public struct LayerMask
    {
        int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int v) => new LayerMask { m_Mask = v };
    }
}
