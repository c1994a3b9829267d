using UnityEngine;

/// <summary>Map from a height image and a colour (biome) image, centred on the global origin.</summary>
public class imageMapLoadScript : MonoBehaviour
{
    public Texture2D heightMap, colorMap;
    /// <summary>Metres per pixel and the height of a white pixel.</summary>
    public float metresPerPixel = 10, heightScale = 500;
    public gamemodesettingsscript.mapClass map;

    /// <summary>Reads the two images (through pathscript.LoadImage).</summary>
    public void Load(string heightPath, string colorPath, gamemodesettingsscript.mapClass _map)
    {
        map = _map;
        heightMap = pathscript.LoadImage(heightPath, out Texture2D h) ? h : null;
        colorMap = pathscript.LoadImage(colorPath, out Texture2D c) ? c : null;
    }

    /// <summary>Bilinear sample at a global position (image centre = global origin).</summary>
    Color Sample(Texture2D t, Vector3d g) => t.GetPixelBilinear(
        Mathf.Clamp01((float)(g.x / metresPerPixel / t.width + 0.5)), Mathf.Clamp01((float)(g.z / metresPerPixel / t.height + 0.5)));

    /// <summary>Terrain height at a global position (grey value times heightScale).</summary>
    public double Height(Vector3d gpos) => heightMap == null ? 0 : Sample(heightMap, gpos).grayscale * (double)heightScale;

    /// <summary>Biome colour at a global position.</summary>
    public Color Texture(Vector3d gpos) => colorMap == null ? Color.black : Sample(colorMap, gpos);
}
