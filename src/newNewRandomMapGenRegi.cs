/*
 * Streams a square grid of terrain tiles around the player in this object's local space. A
 * background thread snaps the last known player position to the grid, lists the surrounding cell
 * centres, sorts them nearest-first and then sets mag2disable. Update then handles one coordinate
 * per frame: it drops coordinates already covered by a tile and either places a new tile or moves
 * the farthest existing one into the next coordinate. Once the queue is empty and the player has
 * moved more than controlDist from the last build point, Update clears the flag so the thread
 * builds a new grid.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Threading;
public class newNewRandomMapGenRegi : MonoBehaviour {
    public GameObject TerrainPrefab;
    public List<Transform> Terrains= new List<Transform>();
    public List<Vector3> TerrainCoords= new List<Vector3>();
    public Vector3 playerPos;
    public Vector3 playerPos2;
    public Vector3 lastPlayerPos;
    /// <summary>
    /// gridSize is the tile spacing. genDistance is the half-width in cells of the computed grid,
    /// and genDist2 is the half-width used to cap how many tiles exist.
    /// </summary>
    public float gridSize;
    public int genDistance;
    public Thread TH1;
    public volatile bool mag2disable;
    /// <summary>
    /// Compared against Dist, which returns squared distance, so controlDist 10000 means 100 units.
    /// </summary>
    public float controlDist;
    public int genDist2;
    void InitNewThreads () {
        TH1 = new Thread (MasikMag) { IsBackground = true };
        TH1.Start ();
    }
    void Start () {
        InitNewThreads ();
    }
    /// <summary>
    /// Nulling TH1 ends the worker's loop the next time it checks its condition.
    /// </summary>
    void OnDestroy () { TH1 = null; }
    void Update () {
        if (mag2disable) {
            int debugi = 0;
            // Drops leading coordinates that already have a tile. debugi bounds the loop against
            // the shrinking count.
            while (TerrainCoords.Count > 0 && VanOlyan (TerrainCoords[0]) && debugi < TerrainCoords.Count) {
                debugi++;
                TerrainCoords.RemoveAt (0);
            }
            if (TerrainCoords.Count > 0 && !VanOlyan (TerrainCoords[0])) {
                // Caps the tile pool at (2*genDist2)^2; for example, genDist2 = 3 allows 36 tiles,
                // after which the farthest tile is reused.
                if (Terrains.Count < genDist2 * 2 * (genDist2 * 2)) {
                    PlaceTerrain (TerrainCoords[0]);
                } else {
                    MoveTerrain (TerrainCoords[0]);
                }
                TerrainCoords.RemoveAt(0);
            }
            // Stored in local space; the worker reads it when it builds the next grid.
            playerPos = transform.InverseTransformPoint (mainscript.s.player.transform.position); 
            
        if (Dist(playerPos,lastPlayerPos)>controlDist&&TerrainCoords.Count<1) {
            lastPlayerPos = playerPos;
            mag2disable =false;
        }
        }

    }
    public void PlaceTerrain (Vector3 pV) {
        GameObject _terrain = Instantiate (TerrainPrefab, transform.TransformPoint (pV), Quaternion.identity, transform);
        Terrains.Add (_terrain.transform);
    }
    /// <summary>
    /// Picks the tile with the largest squared distance to the player's world position and moves it
    /// to the new cell.
    /// </summary>
    public void MoveTerrain(Vector3 pV) {
        float maxdist = 0;
        Transform farthest =null;
        for (int i = 0; i < Terrains.Count; i++) {
            float cdist =Dist(Terrains[i].position,mainscript.s.player.transform.position);
            if ( Dist(Terrains[i].position,mainscript.s.player.transform.position) >  maxdist) {
                maxdist = cdist;
                farthest = Terrains[i];
            } 
        }
        farthest.position = transform.TransformPoint(pV);
    }

    /// <summary>
    /// Unity's Vector3 == treats nearly equal vectors as equal, so a tile within a tiny tolerance
    /// of the cell counts as present.
    /// </summary>
    public bool VanOlyan(Vector3 pV) {
        bool van = false;
        Vector3 _pV = transform.TransformPoint(pV);  
        foreach (Transform t in Terrains)
        {
            if (t.position == _pV) {
                van = true;
                break;
            }
        }
       return van;
    }
    public void MasikMag() {
        // The worker thread spins without sleeping until the component is destroyed, and shares
        // the lists with Update with no locking. The volatile mag2disable flag is the handoff: the
        // worker touches the lists only while it is false, Update only while it is true.
        while (TH1 != null) {
        
        if (!mag2disable) {
            // Snaps to the grid: with gridSize 100 and playerPos.x 249, RoundToInt(2.49) = 2,
            // giving x = 200.
            playerPos2 = new Vector3 (Mathf.RoundToInt (playerPos.x / gridSize) * gridSize, 0, Mathf.RoundToInt (playerPos.z / gridSize) * gridSize);
            TerrainCoords.Clear();
            // Produces (2*genDistance)^2 cells. With genDistance 2 that is 16, with offsets -200,
            // -100, 0 and +100 times gridSize/100 on each axis.
            for (int y = 0; y < genDistance * 2; y++) {
                for (int x = 0; x < genDistance * 2; x++) {
                    Vector3 c = playerPos2 + new Vector3 (x * gridSize - genDistance * gridSize, 0, y * gridSize - genDistance * gridSize);
                    TerrainCoords.Add (c);
                }
            }
            // Bubble sort by squared distance, so Update fills the nearest cells first.
            for (int i = 0; i < TerrainCoords.Count - 1; i++) {
                for (int j = 1; j < TerrainCoords.Count - i; j++) {
                    if (Dist (TerrainCoords[j], playerPos2) < Dist (TerrainCoords[j - 1], playerPos2)) {
                        Vector3 t = TerrainCoords[j];
                        TerrainCoords[j] = TerrainCoords[j - 1];
                        TerrainCoords[j - 1] = t;
                    }
                }
            }

            // Hands the finished list to Update; the worker does nothing more until the flag is
            // cleared.
            mag2disable =true;
        }
        }
    }
    /// <summary>
    /// Squared distance avoids a square root and keeps the same ordering.
    /// </summary>
    public float Dist (Vector3 v1, Vector3 v2) {
        return (v1 - v2).sqrMagnitude;
        
    }
}
