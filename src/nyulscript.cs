using UnityEngine;

/// <summary>Rabbit: a random size and health at spawn and senses that can be lost.</summary>
public class nyulscript : MonoBehaviour
{
    /// <summary>Senses: alive, ears and eyes; losing one hides its object.</summary>
    public class sensesclass
    {
        public bool alive = true, hasEars = true, hasEyes = true;
        public nyulscript owner;

        public void LooseEars()
        {
            hasEars = false;
            owner.started = false;
        }

        public void LooseEyes()
        {
            hasEyes = false;
            owner.started = false;
        }
    }

    /// <summary>Behaviour: StartDie ends the life and lays the body on its side.</summary>
    public class aiclass
    {
        public nyulscript owner;

        public void StartDie()
        {
            owner.senses.alive = false;
            owner.transform.localRotation = Quaternion.Euler(0f, owner.transform.localEulerAngles.y, 90f);
        }
    }

    public float size = 1f, minSize = 0.7f, maxSize = 1.3f, healthPerSize = 10f;
    public bool started;
    public breakablescript breakable;
    public GameObject ears, eyes;
    public sensesclass senses;
    public aiclass AI;
    private Vector3 baseScale;

    void Awake()
    {
        baseScale = transform.localScale;
        senses = new sensesclass { owner = this };
        AI = new aiclass { owner = this };
        if (breakable == null)
        {
            breakable = GetComponentInChildren<breakablescript>();
        }
        if (breakable == null)
        {
            breakable = gameObject.AddComponent<breakablescript>();
        }
        SetBasedOnSize(Random.Range(minSize, maxSize));
        SetHealth(size * healthPerSize);
    }

    void Update()
    {
        if (!started)
        {
            started = true;
            transform.localScale = baseScale * size;
            if (ears != null)
            {
                ears.SetActive(senses.hasEars);
            }
            if (eyes != null)
            {
                eyes.SetActive(senses.hasEyes);
            }
        }
    }

    /// <summary>Sets the size; the body scale follows on the next Update.</summary>
    public void SetBasedOnSize(float _size)
    {
        size = _size;
        started = false;
    }

    /// <summary>Sets the health that shots take away (saved as hp).</summary>
    public void SetHealth(float _hp)
    {
        breakable.shootHealth = _hp;
    }
}
