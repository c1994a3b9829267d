/*
 * Upd keeps count weeds alive, moves each downwind at speed, rolls it about the axis across the
 * wind and sets it just above the ground. A weed more than radius from the player, measured flat,
 * is moved to a fresh spot upwind.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>Tumbleweeds rolling downwind around the player; ones that leave the radius respawn upwind.</summary>
public class thumbleweedMain : MonoBehaviour
{
    public int index;
    public GameObject prefab;
    public int count = 5;
    public float radius = 60, speed = 4;
    public Vector3 windDir = Vector3.right;
    public List<Transform> weeds = new List<Transform>();

    /// <summary>Per-frame tick (called by the map).</summary>
    public void Upd()
    {
        if (prefab == null || mainscript.s.player == null)
        {
            return;
        }

        Vector3 p = mainscript.s.player.transform.position, w = windDir.normalized;
        // Destroyed weeds are dropped first, so the loop below replaces them.
        weeds.RemoveAll(t => t == null);
        while (weeds.Count < count)
        {
            weeds.Add(Instantiate(prefab, Spawn(p, w), Quaternion.identity).transform);
        }

        foreach (var t in weeds)
        {
            t.position = OnGround(t.position + w * speed * Time.deltaTime);
            // The roll turns speed*60 degrees a second, 240 at speed 4.
            t.Rotate(Vector3.Cross(Vector3.up, w), speed * 60 * Time.deltaTime, Space.World);
            Vector3 d = t.position - p;
            d.y = 0;
            if (d.magnitude > radius)
            {
                t.position = Spawn(p, w);
            }
        }
    }

    Vector3 Spawn(Vector3 _p, Vector3 _w)
    {
        // The new point lies 0.9*radius upwind and up to 0.7*radius to either side: radius 60
        // gives 54 back and up to 42 aside.
        Vector3 side = Vector3.Cross(Vector3.up, _w) * Random.Range(-radius, radius) * 0.7f;
        return OnGround(_p - _w * radius * 0.9f + side);
    }

    /// <summary>q moved to 0.5 m above the ground a ray down meets there (the raw noise height where it meets nothing).</summary>
    Vector3 OnGround(Vector3 _q)
    {
        // The terrain height is only the first estimate; a ground hit below replaces it.
        float y = (float)(terrainGenSettings.GetFirstHeight(mainscript.GlobalFromUnityPos(_q)) + mainscript.s.visszarakva.y);
        float top = float.NegativeInfinity;
        // The ray starts 1000 above that estimate and runs 2000, covering 1000 either way; hits
        // whose root is one of the weeds are skipped so weeds are not placed on top of weeds.
        foreach (RaycastHit h in Physics.RaycastAll(new Vector3(_q.x, y + 1000f, _q.z), Vector3.down, 2000f, ~0, QueryTriggerInteraction.Ignore))
        {
            if (h.point.y > top && !weeds.Contains(h.collider.transform.root))
            {
                top = h.point.y;
            }
        }
        if (top > float.NegativeInfinity)
        {
            y = top;
        }
        _q.y = y + 0.5f;
        return _q;
    }
}
