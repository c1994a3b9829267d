// Stand-in for the Unity engine: Gradient (no keys are set here: white, opaque).
using System;

namespace UnityEngine
{
    /// <summary>Colour over 0..1; without keys it is white.</summary>
    [Serializable]
    public class Gradient
    {
        public Color Evaluate(float t) => Color.white;
    }
}
