using UnityEngine;

/// <summary>Deterministic variation of a rock or mountain from a seed: yaw and scale.</summary>
public class randomRock : MonoBehaviour
{
    public float minScale = 0.8f, maxScale = 1.2f;

    public void FStart(int _seed)
    {
        var r = new System.Random(_seed);
        transform.localRotation = Quaternion.Euler(0, (float)r.NextDouble() * 360f, 0) * transform.localRotation;
        transform.localScale *= Mathf.Lerp(minScale, maxScale, (float)r.NextDouble());
    }
}
