using UnityEngine;

/// <summary>Computer that feeds a display (displayscript.Connect).</summary>
public class computerscript : MonoBehaviour
{
}
