using UnityEngine;

/// <summary>Wear of a part: rust, dirt and paint damage steps 0..5, repaired by cleaning tools.</summary>
public class partconditionscript : MonoBehaviour
{
    public int state, state2, state3;
    public int slectedRandomTipus;
    public Color color = Color.white;
    /// <summary>At start: roll a random wear with chanceToRandom percent, unless loaded from a save.</summary>
    public bool randomStart, isChildnewColor, loaded;
    public int chanceToRandom;
    /// <summary>Colour a fully worn part tends to.</summary>
    public Color wornColor = new Color(0.45f, 0.2f, 0.1f, 1f);
    /// <summary>Repair progress of the next step, per state.</summary>
    public float[] progress = new float[3];

    void Start()
    {
        if (!loaded && randomStart && Random.Range(0, 100) < chanceToRandom)
        {
            state = Random.Range(0, 6);
            state2 = Random.Range(0, 6);
            if (isChildnewColor)
            {
                color = new Color(Random.value, Random.value, Random.value, 1f);
            }
        }
        Refresh(true);
    }

    int Get(int _t)
    {
        return _t == 1 ? state2 : _t == 2 ? state3 : state;
    }

    void Set(int _t, int _v)
    {
        if (_t == 1)
        {
            state2 = _v;
        }
        else if (_t == 2)
        {
            state3 = _v;
        }
        else
        {
            state = _v;
        }
    }

    /// <summary>Applies the look: the paint colour, tinted toward wornColor by the rust step when red.</summary>
    public void Refresh(bool red)
    {
        Color c = red ? Color.Lerp(color, wornColor, state / 5f) : color;
        foreach (Renderer r in GetComponentsInChildren<Renderer>())
        {
            if (r.GetComponentInParent<partconditionscript>() == this && r.material != null)
            {
                r.material.color = c;
            }
        }
    }

    /// <summary>True while the wear picked by cleaningType (0 rust, 1 dirt, 2 paint) is above 0.</summary>
    public bool CanRepair(int _cleaningType)
    {
        return Get(Mathf.Clamp(_cleaningType, 0, 2)) > 0;
    }

    /// <summary>Adds amount to the repair progress; true only when a whole step was restored.</summary>
    public bool Repair(int _cleaningType, float _amount)
    {
        int t = Mathf.Clamp(_cleaningType, 0, 2);
        if (Get(t) <= 0)
        {
            progress[t] = 0f;
            return false;
        }
        progress[t] += _amount;
        if (progress[t] < 1f)
        {
            return false;
        }

        progress[t] -= 1f;
        Set(t, Get(t) - 1);
        Refresh(true);
        return true;
    }
}
