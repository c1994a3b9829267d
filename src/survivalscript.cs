using UnityEngine;

/// <summary>The player's vitals and the pending to* amounts, saved with the player.</summary>
public class survivalscript : MonoBehaviour
{
    public float hp = 100f, maxHp = 100f, food = 100f, water = 100f, shit;
    public float toHp, toEat, toDrink, toShit;
    public bool dead;

    /// <summary>Refreshes the screen blood overlay (there is none here).</summary>
    public void UpdBlood()
    {
    }

    /// <summary>Lowers hp by amount. At 0 the player dies.</summary>
    public void Damage(float _amount, bool _bleed)
    {
        if (dead)
        {
            return;
        }

        hp -= _amount;
        if (hp <= 0f)
        {
            hp = 0f;
            dead = true;
            if (mainscript.s != null)
            {
                mainscript.s.died = true;
            }
        }
    }
}
