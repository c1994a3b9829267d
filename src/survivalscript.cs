using UnityEngine;

/// <summary>
/// The player's vitals. The to* values are pending changes that flow into hp, food, water and
/// shit over time; food and water slowly run down.
/// </summary>
public class survivalscript : MonoBehaviour
{
    public float hp = 100f, maxHp = 100f, food = 100f, water = 100f, shit;
    public float toHp, toEat, toDrink, toShit;
    /// <summary>Units per second moved from the to* values; hunger and thirst per second.</summary>
    public float flowRate = 5f, hunger = 0.01f, thirst = 0.02f;
    /// <summary>Blood on screen 0..1, from the missing hp.</summary>
    public float blood;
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
        UpdBlood();
    }

    /// <summary>Recomputes the blood amount from hp.</summary>
    public void UpdBlood()
    {
        blood = maxHp > 0f ? Mathf.Clamp01(1f - hp / maxHp) : 0f;
    }

    /// <summary>Lowers hp by amount; bleeding shows blood at once. At 0 the player dies.</summary>
    public void Damage(float amount, bool bleed)
    {
        if (dead) return;
        hp -= amount;
        if (bleed) UpdBlood();
        if (hp <= 0f)
        {
            hp = 0f;
            dead = true;
            if (mainscript.s != null) mainscript.s.died = true;
        }
    }
}
