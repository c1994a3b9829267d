using UnityEngine;

/// <summary>A vehicle: controls (saved), speed and odometer, its tank, engine and blood dirt.</summary>
public class carscript : MonoBehaviour
{
    /// <summary>Blood dirt on the car: ON while dirty; GotDirty shows it.</summary>
    public class bloodscript : MonoBehaviour
    {
        public bool ON;
        public GameObject dirt;

        public void GotDirty()
        {
            ON = true;
            if (dirt != null)
            {
                dirt.SetActive(true);
            }
        }
    }

    public float steer, handbrake, prevHandBrake;
    public bool BhandBrake, ignition;
    /// <summary>-1 reverse, 0 neutral, 1..6.</summary>
    public int gear;
    /// <summary>Odometer in km.</summary>
    public float distance;
    /// <summary>km/h.</summary>
    public float speed;
    public tankscript Tank;
    public enginescript Engine;
    public bloodscript blood;
    public Rigidbody RB;

    void Awake()
    {
        if (Tank == null)
        {
            Tank = GetComponentInChildren<tankscript>();
        }

        if (Engine == null)
        {
            Engine = GetComponentInChildren<enginescript>();
        }

        if (blood == null)
        {
            blood = GetComponentInChildren<bloodscript>();
        }

        if (RB == null)
        {
            RB = GetComponent<Rigidbody>();
        }
    }

    void FixedUpdate()
    {
        if (RB == null)
        {
            RB = GetComponent<Rigidbody>();
        }

        float v = RB != null ? RB.velocity.magnitude : 0f;
        speed = v * 3.6f;
        distance += v * Time.fixedDeltaTime / 1000f;
    }

    /// <summary>Called after a part was mounted or removed (the wheel lock is not simulated here).</summary>
    public void UpdWheelLockSize()
    {
    }
}
