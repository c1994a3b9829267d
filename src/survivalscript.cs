using UnityEngine;

/// <summary>The player's vitals; the pending to* values flow into hp, food, water and shit over time.</summary>
public class survivalscript : MonoBehaviour
{
    public float hp = 100f, maxHp = 100f, food = 100f, water = 100f, shit;
    public float toHp, toEat, toDrink, toShit;
    /// <summary>Units per second moved from the to* values; hunger and thirst per second.</summary>
    public float flowRate = 5f, hunger = 0.01f, thirst = 0.02f;
    public bool dead;

    static float Flow(ref float pending, float step)
    {
        float d = Mathf.Clamp(pending, -step, step);
        pending -= d;
        return d;
    }

    void Update()
    {
        if (dead) return;
        float step = flowRate * Time.deltaTime;
        hp = Mathf.Min(maxHp, hp + Flow(ref toHp, step));
        food = Mathf.Clamp(food + Flow(ref toEat, step) - hunger * Time.deltaTime, 0f, 100f);
        water = Mathf.Clamp(water + Flow(ref toDrink, step) - thirst * Time.deltaTime, 0f, 100f);
        shit = Mathf.Clamp(shit + Flow(ref toShit, step), 0f, 100f);
        if (food <= 0f || water <= 0f) Damage(0.1f * Time.deltaTime, false);
    }

    /// <summary>Refreshes the screen blood overlay (there is none here).</summary>
    public void UpdBlood() { }

    /// <summary>Lowers hp by amount. At 0 the player dies.</summary>
    public void Damage(float amount, bool bleed)
    {
        if (dead) return;
        hp -= amount;
        if (hp <= 0f)
        {
            hp = 0f;
            dead = true;
            if (mainscript.s != null) mainscript.s.died = true;
        }
    }
}
