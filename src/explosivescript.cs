using System.Collections.Generic;
using UnityEngine;

/// <summary>Explosive: when its health is gone it pushes and damages what is within radius and destroys itself.</summary>
public class explosivescript : MonoBehaviour
{
    public float health = 1f;
    public float radius = 5f, damage = 100f, force = 10f;
    public LayerMask mask = ~0;
    public GameObject explosionPrefab;
    public bool exploded;

    public void TryExplode(float _damage)
    {
        if (exploded)
        {
            return;
        }
        health -= _damage;
        if (health <= 0f)
        {
            Explode();
        }
    }

    public void Explode()
    {
        exploded = true;
        Vector3 pos = transform.position;
        if (explosionPrefab != null)
        {
            Instantiate(explosionPrefab, pos, Quaternion.identity);
        }
        HashSet<Component> done = new HashSet<Component>();
        foreach (Collider c in Physics.OverlapSphere(pos, radius, mask))
        {
            if (c.transform.root == transform.root)
            {
                continue;
            }
            Vector3 d = c.transform.position - pos;
            float k = Mathf.Clamp01(1f - d.magnitude / radius);
            Rigidbody r = c.GetComponentInParent<Rigidbody>();
            if (r != null && done.Add(r))
            {
                // Velocity change: an impulse of force * k.
                r.velocity += d.normalized * (force * k / Mathf.Max(r.mass, 0.01f));
            }
            breakablescript b = c.GetComponentInParent<breakablescript>();
            if (b != null && done.Add(b))
            {
                b.TryBreakExplosion(damage * k);
            }
            tankscript t = c.GetComponentInParent<tankscript>();
            if (t != null && done.Add(t))
            {
                t.TryExplode(damage * k, false);
            }
            explosivescript e = c.GetComponentInParent<explosivescript>();
            if (e != null && e != this && done.Add(e))
            {
                e.TryExplode(damage * k);
            }
        }
        Destroy(gameObject);
    }
}
