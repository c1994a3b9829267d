using UnityEngine;

/// <summary>Explosive: hits lower its health; when it is gone the explosive is destroyed.</summary>
public class explosivescript : MonoBehaviour
{
    public float health = 1f;

    public void TryExplode(float _damage)
    {
        health -= _damage;
        if (health <= 0f)
        {
            Destroy(gameObject);
        }
    }
}
