using UnityEngine;

/// <summary>An engine: revs and temperature (saved, shown by the car debug readout).</summary>
public class enginescript : MonoBehaviour
{
    public float rpm, temp;
}
