// Stand-in for the Unity engine: the post-processing stack (profiles, volumes, layers, effect settings; data holders).
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    /// <summary>An effect setting with its override flag; reads as its value.</summary>
    [Serializable]
    public class ParameterOverride<T>
    {
        public bool overrideState;
        public T value;
        public ParameterOverride() { }
        public static implicit operator T(ParameterOverride<T> prop) => prop.value;
    }
    [Serializable] public sealed class FloatParameter : ParameterOverride<float> { }
    [Serializable] public sealed class BoolParameter : ParameterOverride<bool> { }
    [Serializable] public sealed class ColorParameter : ParameterOverride<Color> { }
    [Serializable] public sealed class Vector2Parameter : ParameterOverride<Vector2> { }
    [Serializable] public sealed class TextureParameter : ParameterOverride<Texture> { }

    /// <summary>Base of effect settings: the effect's own enabled switch and active flag.</summary>
    [Serializable]
    public class PostProcessEffectSettings : Object
    {
        public bool active = true;
        public BoolParameter enabled = new BoolParameter { value = true };
    }

    public enum VignetteMode { Classic }

    [Serializable]
    public sealed class DepthOfField : PostProcessEffectSettings
    {
        public FloatParameter focusDistance = new FloatParameter { value = 10f };
    }

    [Serializable]
    public sealed class Vignette : PostProcessEffectSettings
    {
        [Serializable] public sealed class VignetteModeParameter : ParameterOverride<VignetteMode> { }
        public VignetteModeParameter mode = new VignetteModeParameter();
        public ColorParameter color = new ColorParameter { value = Color.black };
        public Vector2Parameter center = new Vector2Parameter { value = new Vector2(0.5f, 0.5f) };
        public TextureParameter mask = new TextureParameter();
    }

    /// <summary>A list of effect settings.</summary>
    public sealed class PostProcessProfile : Object
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();
        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            foreach (var s in settings) if (s is T t) { outSetting = t; return true; }
            outSetting = null; return false;
        }
    }


    /// <summary>Camera side of post-processing: which volume layers it uses.</summary>
    public sealed class PostProcessLayer : MonoBehaviour
    {
        public Fog fog = new Fog();
    }

    /// <summary>Deferred fog switch of a post-process layer.</summary>
    [Serializable]
    public sealed class Fog
    {
        public bool enabled = true;
    }
}
