using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>Map from a height image and a colour (biome) image, centred on the global origin.</summary>
public class imageMapLoadScript : MonoBehaviour
{
    public Texture2D heightMap, colorMap;
    /// <summary>Metres per pixel and the height of a white pixel.</summary>
    public float metresPerPixel = 10, heightScale = 500;
    public gamemodesettingsscript.mapClass map;

    /// <summary>Reads the two images by path, else by map name in the map folder.</summary>
    public void Load(string _heightPath, string _colorPath, gamemodesettingsscript.mapClass _map)
    {
        map = _map;
        heightMap = Read(_heightPath, pathscript.imageMapHeightName);
        colorMap = Read(_colorPath, pathscript.imageMapColorName);
    }

    Texture2D Read(string _path, string _imageName)
    {
        var paths = new List<string> { _path };
        if (map != null)
        {
            foreach (string format in pathscript.imageMapFormats)
            {
                paths.Add(Path.Combine(pathscript.mapPath(), map.map.mapName + _imageName + format));
            }
        }

        Texture2D t;
        foreach (string p in paths)
        {
            if (!string.IsNullOrEmpty(p) && pathscript.LoadImage(p, out t))
            {
                t.wrapMode = TextureWrapMode.Clamp;
                return t;
            }
        }

        return null;
    }

    /// <summary>Bilinear sample at a global position (image centre = global origin).</summary>
    Color Sample(Texture2D _t, Vector3d _gpos)
    {
        return _t.GetPixelBilinear(
        Mathf.Clamp01((float)(_gpos.x / metresPerPixel / _t.width + 0.5)), Mathf.Clamp01((float)(_gpos.z / metresPerPixel / _t.height + 0.5)));
    }

    /// <summary>Terrain height at a global position (grey value times heightScale).</summary>
    public double Height(Vector3d _gpos)
    {
        return heightMap == null ? 0 : Sample(heightMap, _gpos).grayscale * (double)heightScale;
    }

    /// <summary>Biome colour at a global position.</summary>
    public Color Texture(Vector3d _gpos)
    {
        return colorMap == null ? Color.black : Sample(colorMap, _gpos);
    }
}
