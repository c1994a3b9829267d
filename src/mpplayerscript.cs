using UnityEngine;

/// <summary>Marks a remote (network) player; melee hits on it go through syncScript.SendDmgPlayer.</summary>
public class mpplayerscript : MonoBehaviour
{
}
