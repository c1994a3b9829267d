using UnityEngine;

/// <summary>Tank cap component (only named by the outfit save record).</summary>
public class tankcapscript : MonoBehaviour
{
}
