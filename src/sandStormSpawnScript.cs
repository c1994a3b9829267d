/*
 * Spawns storm prefabs on a random timer. Start seeds the timer only when lastTime is still 0.
 * Update fires once the random interval since lastTime has passed, restarts the timer, and then
 * calls Spawn. Spawn places the storm on a circle of the given radius around the player, with a
 * random yaw.
 */
using System;
using UnityEngine;


public class sandStormSpawnScript : MonoBehaviour
{

    public float minTime;
    public float maxTime;
    public float nextTime = 0;
    public float lastTime = 0;


    public float radius;
    public int prefabid;

    private void Start()
    {
        if(lastTime == 0) UpdTime();
    }

    private void UpdTime()
    {
        lastTime = Time.time;
        // nextTime holds an interval, not a timestamp. Update adds it to lastTime, so minTime 30
        // and maxTime 60 spawn every 30–60 s.
        nextTime = UnityEngine.Random.Range(minTime, maxTime);
    }

    private void Update()
    {
        if(Time.time >= lastTime + nextTime)
        {
            UpdTime();
            Spawn();
        }
    }

    float angle = 0;
    Vector3 pos = new Vector3();
    public void Spawn()
    {
        angle = UnityEngine.Random.Range(0f, Mathf.PI * 2);
        pos = mainscript.s.player.transform.position + (Vector3.right * Mathf.Cos(angle) * radius) + (Vector3.forward * Mathf.Sin(angle) * radius);
        SpawnAt(pos);
    }

    public void SpawnAtPlayer()
    {
        SpawnAt(mainscript.s.player.transform.position);
    }

    public void SpawnAt(Vector3 _pos)
    {
        GameObject go = Instantiate(itemdatabase.s.storms[prefabid], _pos, Quaternion.Euler(0,UnityEngine.Random.Range(0f,360f),0));
    }
}
