using UnityEngine;

/// <summary>Wearable item; player is the wearer id (0 = not worn, above 0 = worn by the local player at load).</summary>
public class wearable : MonoBehaviour
{
    public int player;
}
