using UnityEngine;

/// <summary>Breaks when its health runs out: a creature dies, anything else becomes its broken prefab.</summary>
public class breakablescript : MonoBehaviour
{
    public float health = 10f, shootHealth = 10f, explosionHealth = 10f;
    /// <summary>Melee damage counts per second while the weapon overlaps, not per frame.</summary>
    public bool decreaseAfterAttack;
    public GameObject brokenPrefab;
    public bool broken;

    /// <summary>Applies melee damage; breaks at zero health.</summary>
    public void TryBreak(float _damage)
    {
        if (broken)
        {
            return;
        }
        health -= _damage;
        if (health <= 0f)
        {
            Break();
        }
    }

    public void Break()
    {
        broken = true;
        newAiScript ai = GetComponentInParent<newAiScript>();
        if (ai != null)
        {
            if (!ai.died)
            {
                ai.Die(true);
            }
            return;
        }
        nyulscript nyul = GetComponentInParent<nyulscript>();
        if (nyul != null)
        {
            if (nyul.senses.alive)
            {
                nyul.AI.StartDie();
            }
            return;
        }
        if (brokenPrefab != null)
        {
            Instantiate(brokenPrefab, transform.position, transform.rotation);
        }
        Destroy(gameObject);
    }
}
