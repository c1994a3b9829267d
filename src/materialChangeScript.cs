/*
 * On start, reads the biome index at this object's position and gives each child renderer that
 * biome's variant of its material. It uses the materialpairscript table, where entry 0 of each
 * pair is the base material to match.
 */
using UnityEngine;

public class materialChangeScript : MonoBehaviour
{
    public int biome;

    void Start()
    {
        biome = terrainGenSettings.GetFirstBiomeInt(transform.position);
        var rs = GetComponentsInChildren<Renderer>();
        foreach(var r in rs)
        {
            for(int j = 0; j < materialpairscript.m.materials.Length; j++)
            {
                // Pairs too short for the biome index, or with no variant for it, are skipped;
                // break stops at the first match for each renderer.
                if(biome < materialpairscript.m.materials[j].m.Length)
                {
                    if (materialpairscript.m.materials[j].m[biome] != null)
                    {
                        if (materialpairscript.m.materials[j].m[0] == r.sharedMaterial)
                        {
                            r.sharedMaterial = materialpairscript.m.materials[j].m[biome];
                            break;
                        }
                    }
                }
            }
        }
    }
}
