/*
 * Each loot entry gets one roll against its chance, in list order, and each winner spawns stacked
 * above this transform.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Random loot point: Spawn gives each listed item its chance and stacks the winners here, once.</summary>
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
            // A maxCount of zero or less means no limit.
            if (maxCount > 0 && n >= maxCount)
            {
                break;
            }
            if (UnityEngine.Random.Range(0f, 1f) < l.chance)
            {
                // The nth winner spawns stackHeight*n higher, so with 0.3 the heights are 0, 0.3,
                // 0.6.
                fixedSpawnScript.SpawnItem(l.id, transform.position + Vector3.up * (stackHeight * n), transform.rotation);
                n++;
            }
        }
    }
}
