using UnityEngine;

/// <summary>Lamp item; value is its saved setting.</summary>
public class ginlampscript : MonoBehaviour
{
    public float value;
}
