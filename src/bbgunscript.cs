using UnityEngine;

/// <summary>BB gun part of a weapon; power is the pumped shot power (saved).</summary>
public class bbgunscript : MonoBehaviour
{
    public int power;
}
