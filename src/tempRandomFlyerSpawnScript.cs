/*
 * Starts the Spawn coroutine when the object starts; Spawn waits a tenth of a second and then
 * finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class tempRandomFlyerSpawnScript : MonoBehaviour
{
    public float offsetty, rangeVertical, rangeHorizontalMin, rangeHorizontalMax;
    public bool randomFlyerOnHalloween, forceRandomFlyer;
    void Start()
    {
        StartCoroutine(Spawn());

    }
    public IEnumerator Spawn()
    {
        yield return new WaitForSeconds(0.1f);
    }
}
