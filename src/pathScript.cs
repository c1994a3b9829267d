/*
 * Static helpers that build paths under a game folder in the user's Personal folder and read or
 * write files there. Images load through Texture2D and save as JPG. Objects are written with
 * BinaryFormatter and read back through a savebinder binder. Every I/O call catches exceptions,
 * logs them and returns false or null instead of throwing. Names and paths first pass through a
 * filter that drops control characters.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class pathscript : MonoBehaviour
{
    public static string path()
    {
        // SpecialFolderOption.Create creates the Personal folder if it is missing; the game
        // subfolder is not created here.
        return Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create) + "/TheLongDrive";
    }

    public static string languagePath()
    {   
        return Application.dataPath + "/Languages/";
    }

    public static string mapPath()
    {
        return path() + "/Maps";
    }

    public static string logPath1()
    {
        return path() + "/log1.txt";
    }

    public static string logPath2()
    {
        return path() + "/log2.txt";
    }

    public static string logPath3()
    {
        return path() + "/log3.txt";
    }

    public static string constructionsPath()
    {
        return path() + "/Constructions";
    }

    /// <summary>
    /// Example: the name "car" gives constructionsPath() + "/TLDconstruction_car.tldd".
    /// </summary>
    public static string constructionsPath(string _name)
    {
        _name = UnFuckStringBecauseItIsFuckedByDefault(_name);
        return constructionsPath() + "/" + constructionPreName + _name + constructionFormat;
    }

    public static string constructionsThumbnailPath(string _name)
    {
        _name = UnFuckStringBecauseItIsFuckedByDefault(_name);
        return constructionsPath() + "/" + constructionPreName + _name + constructionThumbnailFormat;
    }

    public static bool LoadImage(string _path, out Texture2D _texture)
    {
        // The 2x2 texture is only a placeholder that LoadImage resizes to the image. It is handed
        // out even when loading fails.
        _texture = new Texture2D(2, 2);
        if (File.Exists(_path))
        {
            byte[] data = File.ReadAllBytes(_path);
            if (_texture.LoadImage(data))
            {
                return true;
            }
        }
        return false;
    }

    public static bool LoadImage(string _path, out Sprite _sprite)
    {
        Texture2D texture2D;
        if (LoadImage(_path, out texture2D))
        {
            // The sprite covers the whole texture with its pivot at the centre.
            _sprite = Sprite.Create(texture2D, new Rect(0f, 0f, texture2D.width, texture2D.height), Vector2.one * 0.5f);
            return true;
        }
        // On failure the placeholder texture is destroyed, so only a successful call leaves a
        // texture behind.
        Destroy(texture2D);
        _sprite = null;
        return false;
    }

    public static void SaveImage(string _path, Texture2D _image)
    {
        try
        {
            File.WriteAllBytes(_path, _image.EncodeToJPG());

            Debug.Log("Saved Image: " + _path);
        }
        catch (Exception ex)
        {
            Debug.Log("Failed To Save Image: " + _path + "\n" + ex.Message);
        }
    }

    /// <summary>
    /// FileMode.Create overwrites any existing file. Path separators survive the filter because
    /// they count as punctuation.
    /// </summary>
    public static bool SaveFile<T>(string _path, T obj) where T : class
    {
        try
        {
            _path = UnFuckStringBecauseItIsFuckedByDefault(_path);
            using FileStream fileStream = new FileStream(_path, FileMode.Create);
            new BinaryFormatter().Serialize(fileStream, obj);
            fileStream.Close();

            Debug.Log("Saved File: " + _path);
            return true;
        }
        catch (Exception ex)
        {
            Debug.Log("Failed To Save File: " + _path + "\n" + ex.Message);
        }
        return false;
    }

    /// <summary>
    /// Returns null for a missing file or any read or type error, so callers must check the result
    /// and cast it.
    /// </summary>
    public static object LoadFile(string _path)
    {
        try
        {
            _path = UnFuckStringBecauseItIsFuckedByDefault(_path);
            using FileStream fileStream = new FileStream(_path, FileMode.Open);
            object result = new BinaryFormatter { Binder = new savebinder() }.Deserialize(fileStream);
            fileStream.Close();

            Debug.Log("Loaded File: " + _path);
            return result;
        }
        catch (Exception ex)
        {
            Debug.Log("Failed To Load File: " + _path + "\n" + ex.Message);
        }
        return null;
    }

    public static string UnFuckStringBecauseItIsFuckedByDefault(string _input)
    {
        // A character is kept only if it is not a control character and is a letter, digit,
        // punctuation, separator, symbol or whitespace. Tabs and newlines are dropped because the
        // control test comes first. Example: "ab\nc" becomes "abc".
        return new string(_input.Where((char c) => !char.IsControl(c) && (char.IsLetterOrDigit(c) || char.IsPunctuation(c) || char.IsSeparator(c) || char.IsSymbol(c) || char.IsWhiteSpace(c))).ToArray());
    }

    public static string saveFolderName = "Saves";

    /// <summary>
    /// Prefixes and extensions used to build save, property and thumbnail file names.
    /// </summary>
    public static string saveDataPreName = "TLDsaveData_";

    public static string saveDataFormat = ".tlds";

    public static string savePropertiesPreName = "TLDsaveProp_";

    public static string savePropertiesFormat = ".tldsp";

    public static string saveThumbnailPreName = "TLDsaveThumb_";

    public static string saveThumbnailFormat = ".jpg";

    public static string autosaveName = "autosave";

    public static string customRadioFolder = "CustomRadio";

    public static string imageMapHeightName = "_height";

    public static string imageMapColorName = "_color";

    public static string[] imageMapFormats = {
        ".png",
        ".jpg"
    };

    public static string constructionPreName = "TLDconstruction_";

    public static string constructionFormat = ".tldd";

    public static string constructionThumbnailFormat = ".jpg";
}
