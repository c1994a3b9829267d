using UnityEngine;

/// <summary>Player customisation chosen in dropdowns, kept in PlayerPrefs.</summary>
public class settingsplayercustomscript : MonoBehaviour
{
    public dropdownsetting[] dropdowns = new dropdownsetting[0];
    /// <summary>Chosen value per dropdown.</summary>
    public int[] values = new int[0];

    /// <summary>Takes the dropdowns' values and stores them.</summary>
    public void DropDownUpd()
    {
        if (values.Length != dropdowns.Length) values = new int[dropdowns.Length];
        for (int i = 0; i < dropdowns.Length; i++)
        {
            if (dropdowns[i] == null) continue;
            values[i] = dropdowns[i].dropdown.value;
            PlayerPrefs.SetInt("playercustom" + i, values[i]);
        }
        PlayerPrefs.Save();
    }
}
