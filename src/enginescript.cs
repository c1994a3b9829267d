using UnityEngine;

/// <summary>An engine: revs and temperature, following the ignition of its car.</summary>
public class enginescript : MonoBehaviour
{
    public float rpm, temp = 20f;
    public float idleRpm = 800f, workTemp = 90f, ambientTemp = 20f;
    public carscript car;

    void Update()
    {
        if (car == null) car = GetComponentInParent<carscript>();
        bool on = car != null && car.ignition;
        rpm = Mathf.MoveTowards(rpm, on ? Mathf.Max(rpm, idleRpm) : 0f, 2000f * Time.deltaTime);
        temp = Mathf.MoveTowards(temp, on ? workTemp : ambientTemp, 0.5f * Time.deltaTime);
    }
}
