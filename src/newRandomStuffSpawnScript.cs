using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Random loot point in a building: Spawn gives each listed item id its own chance (0..1) and
/// spawns the winners here, stacked upward, at most maxCount (0 = no limit), once.
/// </summary>
public class newRandomStuffSpawnScript : MonoBehaviour
{
    [Serializable]
    public class loot
    {
        public int id;
        public float chance = 0.5f;
    }

    public List<loot> items;
    public int maxCount;
    public float stackHeight = 0.3f;
    public bool spawned;

    public void Spawn()
    {
        if (spawned || !syncScript.IsHostOrSingle())
        {
            return;
        }
        spawned = true;
        int n = 0;
        foreach (loot l in items)
        {
            if (maxCount > 0 && n >= maxCount)
            {
                break;
            }
            if (UnityEngine.Random.Range(0f, 1f) < l.chance)
            {
                fixedSpawnScript.SpawnItem(l.id, transform.position + Vector3.up * (stackHeight * n), transform.rotation);
                n++;
            }
        }
    }
}
