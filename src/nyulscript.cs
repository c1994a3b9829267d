using UnityEngine;

/// <summary>Rabbit: size, health (in its breakable) and senses, saved; StartDie ends its life.</summary>
public class nyulscript : MonoBehaviour
{
    /// <summary>Senses: alive, ears and eyes.</summary>
    public class sensesclass
    {
        public bool alive = true, hasEars = true, hasEyes = true;

        public void LooseEars()
        {
            hasEars = false;
        }

        public void LooseEyes()
        {
            hasEyes = false;
        }
    }

    /// <summary>Behaviour: StartDie ends the life.</summary>
    public class aiclass
    {
        public nyulscript owner;

        public void StartDie()
        {
            owner.senses.alive = false;
        }
    }

    public float size = 1f;
    public bool started;
    public breakablescript breakable;
    public sensesclass senses;
    public aiclass AI;

    void Awake()
    {
        senses = new sensesclass();
        AI = new aiclass { owner = this };
    }

    public void SetBasedOnSize(float _size)
    {
        size = _size;
    }

    /// <summary>Sets the health that shots take away (saved as hp).</summary>
    public void SetHealth(float _hp)
    {
        breakable.shootHealth = _hp;
    }
}
