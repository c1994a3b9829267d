/*
 * Sets up one terrain tile object at run time and keeps it updated. FStart adds the mesh filter,
 * an optional collider, the renderer and a visszarako component, and must run before UpdMesh or
 * UpdPos, which use the references it stores. Meshes are assigned as shared meshes, and OnDestroy
 * frees the mesh only when destroyMesh was set.
 */
using UnityEngine;
using UnityEngine.Rendering;


public class newTerrainTileScript : MonoBehaviour {

    public Transform t;
    public MeshFilter mf;
    public MeshCollider mc;
    public MeshRenderer mr;

    private bool    hasCollider;
    private bool    destroyMesh;
    public visszarako vissza;

    /// <summary>
    /// Forwards the terrainGenScript's settings to the full overload.
    /// </summary>
    public void FStart(
        terrainGenScript _terrainGen
    ) {
        FStart(
            _terrainGen.terrainName,
            _terrainGen.hasCollider,
            _terrainGen.destroyMesh,
            _terrainGen.parent,
            _terrainGen.material,
            _terrainGen.reflection,
            _terrainGen.shadow
        );
    }
    
    public void FStart(
        string                      _terrainName,
        bool                        _hasCollider,
        bool                        _destroyMesh,
        Transform                   _parent,
        Material                    _mat,
        ReflectionProbeUsage        _reflection,
        ShadowCastingMode         _shadow
    )
    {
        base.gameObject.name = _terrainName;
        this.hasCollider     = _hasCollider;
        this.destroyMesh     = _destroyMesh;

        this.t           = base.transform;
        this.t.parent    = _parent;

        this.mf          = base.gameObject.AddComponent<MeshFilter>();

        // Without a collider, mc stays null; UpdMesh checks hasCollider before using it.
        if(this.hasCollider) this.mc          = base.gameObject.AddComponent<MeshCollider>();

        this.mr          = base.gameObject.AddComponent<MeshRenderer>(); 
        this.mr.sharedMaterial   = _mat;

        this.mr.reflectionProbeUsage = _reflection;
        this.mr.shadowCastingMode    = _shadow;

        this.vissza      = base.gameObject.AddComponent<visszarako>(); 
        this.vissza.moveWhenParented = true;
        this.vissza.dontlookUnderMap = true;
    }

    public void UpdMesh(
        Mesh _mesh
    )
    {
        this.mf.sharedMesh = _mesh;
        if (this.hasCollider) this.mc.sharedMesh = _mesh;
    }

    public void UpdPos(
        Vector3d _gpos
    )
    {
        // Converts a global position to Unity scene space through mainscript.
        this.t.position = mainscript.UnityPosFromGlobal(_gpos);
    }

    public void Destroy()
    {
        Object.Destroy(this.gameObject);
    }

    /// <summary>
    /// Frees the shared mesh only for a tile created with destroyMesh set.
    /// </summary>
    private void OnDestroy()
    {
        if (this.destroyMesh && this.mf != null && this.mf.sharedMesh != null )
        {
            Object.Destroy(this.mf.sharedMesh);
        }
    }

}
