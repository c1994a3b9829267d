// Stand-in for the Unity engine: Camera as a data holder; it renders nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{

    public class Camera : Behaviour
    {
        public enum MonoOrStereoscopicEye { Left, Right, Mono }

        public float fieldOfView { get; set; } = 60f;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public float depth { get; set; }
        public RenderTexture targetTexture { get; set; }
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public int targetDisplay { get; set; }
        public float stereoSeparation { get; set; } = 0.022f;
        /// <summary>Mono: there is no stereo rendering.</summary>
        public MonoOrStereoscopicEye stereoActiveEye => MonoOrStereoscopicEye.Mono;
        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main { get { foreach (var c in EngineLoop.s_cameras) if (!c.m_destroyed && c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c; return null; } }

        /// <summary>Renders nothing (there is no renderer).</summary>
        public void Render() { }
        /// <summary>Copies every setting of other, and its position, rotation and layer.</summary>
        public void CopyFrom(Camera other)
        {
            foreach (var f in Cloner.AllFields(typeof(Camera))) f.SetValue(this, f.GetValue(other));
            transform.SetPositionAndRotation(other.transform.position, other.transform.rotation);
            gameObject.layer = other.gameObject.layer;
        }
    }
}
