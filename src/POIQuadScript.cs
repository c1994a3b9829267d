/*
 * Marks a four-vertex quad inside a building prefab, hides its renderer at start, and hands its
 * corners to the generator in world space, tagged by kind.
 */
using UnityEngine;

public class POIQuadScript : MonoBehaviour {
    public quadType tip;
    public Renderer R;
    public MeshFilter MF;

    private void Start() {
        if (R != null) {
            R.enabled = false;
        }
    }

    public Vector3[] GetVertices() {
        // Returns null unless there is a shared mesh with exactly four vertices; callers skip such
        // quads.
        if (MF == null || MF.sharedMesh == null || MF.sharedMesh.vertexCount != 4) {
            return null;
        }
        Vector3[] verts = new Vector3[4];
        verts = MF.sharedMesh.vertices;
        for (int i = 0; i < verts.Length; i++) {
            verts[i] = transform.TransformPoint(verts[i]);
        }
        return verts;
    }

    public enum quadType {
        terrainHole, noObj
    }
}
