/*
 * Builds a dungeon as a seeded random walk over grid cells. Each newly visited cell gets one
 * randomly chosen room prefab, placed roomSize apart around a global origin, so the same map seed
 * gives the same layout.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>Dungeon of room prefabs laid on a seeded random walk of grid cells at a global position.</summary>
public class dungeonGeneratorScript : MonoBehaviour
{
    public GameObject[] roomPrefabs = new GameObject[0];
    public int roomCount = 10;
    public float roomSize = 10;
    public Vector3d origin;
    public List<GameObject> rooms = new List<GameObject>();

    /// <summary>Generates the rooms from the map's seed.</summary>
    public void FStart(mapSettingScript _map)
    {
        // Rooms from an earlier call are destroyed first, so FStart can be called again to
        // rebuild.
        foreach (var g in rooms)
        {
            if (g != null)
            {
                Destroy(g);
            }
        }

        rooms.Clear();
        if (roomPrefabs.Length == 0)
        {
            return;
        }

        var r = new System.Random(_map.seed);
        var cells = new HashSet<Vector2Int>();
        Vector2Int c = Vector2Int.zero;
        Vector2Int[] dirs = { Vector2Int.up, Vector2Int.down, Vector2Int.left, Vector2Int.right };
        // The walk takes at most roomCount * 4 steps, e.g. 40 for 10 rooms, so a walk that keeps
        // revisiting cells can end with fewer rooms.
        for (int i = 0; i < roomCount * 4 && cells.Count < roomCount; i++)
        {
            if (cells.Add(c))
            {
                // The prefab pick draws from the same random stream as the step direction, so
                // changing the prefab count also changes the path. Cell (c.x, c.y) maps to global
                // x and z.
                rooms.Add(Instantiate(roomPrefabs[r.Next(roomPrefabs.Length)], mainscript.UnityPosFromGlobal(origin + new Vector3d(c.x * roomSize, 0, c.y * roomSize)), Quaternion.identity, transform));
            }

            c += dirs[r.Next(4)];
        }
    }
}
