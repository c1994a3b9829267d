using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

// Token: 0x0200015C RID: 348
public class pathscript : MonoBehaviour
{
    // Token: 0x06000C2C RID: 3116 Offset: 0x000828D0 VA: 0x000828D0
    public static string path()
    {
        return Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create) + "/TheLongDrive";
    }

    // Token: 0x06000C2D RID: 3117 Offset: 0x000828E8 VA: 0x000828E8
    public static string languagePath()
    {   
        return Application.dataPath + "/Languages/";
    }

    // Token: 0x06000C2E RID: 3118 Offset: 0x000828FC VA: 0x000828FC
    public static string mapPath()
    {
        return path() + "/Maps";
    }

    // Token: 0x06000C2F RID: 3119 Offset: 0x00082910 VA: 0x00082910
    public static string logPath1()
    {
        return path() + "/log1.txt";
    }

    // Token: 0x06000C30 RID: 3120 Offset: 0x00082924 VA: 0x00082924
    public static string logPath2()
    {
        return path() + "/log2.txt";
    }

    // Token: 0x06000C31 RID: 3121 Offset: 0x00082938 VA: 0x00082938
    public static string logPath3()
    {
        return path() + "/log3.txt";
    }

    // Token: 0x06000C32 RID: 3122 Offset: 0x0008294C VA: 0x0008294C
    public static string constructionsPath()
    {
        return path() + "/Constructions";
    }

    // Token: 0x06000C33 RID: 3123 Offset: 0x00082960
    public static string constructionsPath(string _name)
    {
        _name = UnFuckStringBecauseItIsFuckedByDefault(_name);
        return constructionsPath() + "/" + constructionPreName + _name + constructionFormat;
    }

    // Token: 0x06000C34 RID: 3124 Offset: 0x00082990
    public static string constructionsThumbnailPath(string _name)
    {
        _name = UnFuckStringBecauseItIsFuckedByDefault(_name);
        return constructionsPath() + "/" + constructionPreName + _name + constructionThumbnailFormat;
    }

    // Token: 0x06000C35 RID: 3125
    // RVA: 0x000829C4
    // Offset: 0x000829C4
    public static bool LoadImage(string _path, out Texture2D _texture)
    {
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

    // Token: 0x06000C36 RID: 3126
    // RVA: 0x00082A28
    // Offset: 0x00082A28
    public static bool LoadImage(string _path, out Sprite _sprite)
    {
        Texture2D texture2D;
        if (LoadImage(_path, out texture2D))
        {
            _sprite = Sprite.Create(texture2D, new Rect(0f, 0f, (float)texture2D.width, (float)texture2D.height), Vector2.one * 0.5f);
            return true;
        }
        Destroy(texture2D);
        _sprite = null;
        return false;
    }

    // Token: 0x06000C37 RID: 3127 Offset: 0x00082A94 VA: 0x00082A94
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

    // Token: 0x06000C38 RID: 3128
    // RVA: 0x00082B14
    // Offset: 0x00082B14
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

    // Token: 0x06000C39 RID: 3129
    // RVA: 0x00082BC8
    // Offset: 0x00082BC8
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

    // Token: 0x06000C3A Offset: 0x00082C68 VA: 0x00082C68
    public static string UnFuckStringBecauseItIsFuckedByDefault(string _input)
    {
        return new string(_input.Where((char c) => !char.IsControl(c) && (char.IsLetterOrDigit(c) || char.IsPunctuation(c) || char.IsSeparator(c) || char.IsSymbol(c) || char.IsWhiteSpace(c))).ToArray());
    }

    // Token: 0x04000743 RID: 1859
    public static string saveFolderName = "Saves";

    // Token: 0x04000744 RID: 1860
    public static string saveDataPreName = "TLDsaveData_";

    // Token: 0x04000745 RID: 1861
    public static string saveDataFormat = ".tlds";

    // Token: 0x04000746 RID: 1862
    public static string savePropertiesPreName = "TLDsaveProp_";

    // Token: 0x0400074F RID: 1871
    public static string savePropertiesFormat = ".tldsp";

    // Token: 0x04000750 RID: 1872
    public static string saveThumbnailPreName = "TLDsaveThumb_";

    // Token: 0x04000751 RID: 1873
    public static string saveThumbnailFormat = ".jpg";

    // Token: 0x04000752 RID: 1874
    public static string autosaveName = "autosave";

    // Token: 0x04000753 RID: 1875
    public static string customRadioFolder = "CustomRadio";

    // Token: 0x04000754 RID: 1876
    public static string imageMapHeightName = "_height";

    // Token: 0x04000755 RID: 1877
    public static string imageMapColorName = "_color";

    // Token: 0x04000756 RID: 1878
    public static string[] imageMapFormats = {
        ".png",
        ".jpg"
    };

    // Token: 0x04000757 RID: 1879
    public static string constructionPreName = "TLDconstruction_";

    // Token: 0x04000758 RID: 1880
    public static string constructionFormat = ".tldd";

    // Token: 0x04000759 RID: 1881
    public static string constructionThumbnailFormat = ".jpg";
}
