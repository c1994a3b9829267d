using UnityEngine;

/// <summary>Player customisation chosen in dropdowns.</summary>
public class settingsplayercustomscript : MonoBehaviour
{
    /// <summary>Called when a player customisation dropdown changes.</summary>
    public void DropDownUpd()
    {
    }
}
