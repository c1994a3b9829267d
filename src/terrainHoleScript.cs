/*
 * Hides the renderer at start and returns the mesh's four corners in world space, or null unless
 * exactly four vertices exist.
 */
using UnityEngine;

public class terrainHoleScript : MonoBehaviour
{
    public Renderer R;
    public MeshFilter MF;

    void Start()
    {
        if (R != null)
        {
            R.enabled = false;
        }
    }

    public Vector3[] GetVertices()
    {
        if (MF == null || MF.sharedMesh == null || MF.sharedMesh.vertexCount != 4)
        {
            return null;
        }
        Vector3[] corners = new Vector3[4];
        corners = MF.sharedMesh.vertices;

        for (int i = 0; i < corners.Length; i++)
        {
            // Converts local corners to world space.
            corners[i] = transform.TransformPoint(corners[i]);
        }
        return corners;
    }
}
