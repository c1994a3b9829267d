// Stand-in for the Unity engine: the post-processing stack (profiles, layers, effect settings; data holders).
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    /// <summary>An effect setting's value; reads as its value.</summary>
    [Serializable]
    public class ParameterOverride<T>
    {
        public T value;
        public static implicit operator T(ParameterOverride<T> prop) => prop.value;
    }
    [Serializable] public sealed class FloatParameter : ParameterOverride<float> { }
    [Serializable] public sealed class TextureParameter : ParameterOverride<Texture> { }

    /// <summary>Base of effect settings.</summary>
    [Serializable]
    public class PostProcessEffectSettings : Object
    {
    }

    [Serializable]
    public sealed class DepthOfField : PostProcessEffectSettings
    {
        public FloatParameter focusDistance = new FloatParameter { value = 10f };
    }

    [Serializable]
    public sealed class Vignette : PostProcessEffectSettings
    {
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


    /// <summary>Camera side of post-processing: its fog switch.</summary>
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
