/*
 * Keeps an item fixed either to another saved item or to a global point. Load places it and marks
 * it attached. When parentAtAttach is off, LateUpdate re-places it every frame from the stored
 * local offset, so it follows the target without becoming its child.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>Attaches its item to a parent item (targetTosave, at pointLocalPos) or to a world point.</summary>
public class attachablescript : MonoBehaviour
{
    public bool attached, reatach;
    public bool hasColliderOrTarget, colliderOrTarget;
    public int colliderOrTargetId;
    public tosaveitemscript targetTosave;
    public Vector3 pointLocalPos;
    public tosaveitemscript tosave;
    public bool useColliderAttachPoint, lockRotation, parentAtAttach = true;
    public List<Collider> C = new List<Collider>();
    public bool wasAttachedInSave;

    void Awake()
    {
        // Falls back to the nearest tosaveitemscript on this object or its parents.
        if (tosave == null)
        {
            tosave = GetComponentInParent<tosaveitemscript>();
        }

        if (C == null)
        {
            C = new List<Collider>();
        }
    }

    /// <summary>Re-attaches: pos is local to targetTosave when set, else a global position.</summary>
    public void Load(Vector3d _pos)
    {
        if (targetTosave != null)
        {
            // The loaded position is read as local to the target and narrowed to float.
            pointLocalPos = (Vector3)_pos;
            transform.position = targetTosave.transform.TransformPoint(pointLocalPos);
            if (parentAtAttach)
            {
                // The true argument keeps the world position just set.
                transform.SetParent(targetTosave.transform, true);
            }
        }
        else
        {
            // Without a target the position is global, and it is turned into a scene position
            // through mainscript's origin offset.
            transform.position = mainscript.UnityPosFromGlobal(_pos);
        }
        attached = true;
        reatach = false;
    }

    void LateUpdate()
    {
        // Runs after every Update, so the item lands on wherever the target has moved this frame.
        if (attached && targetTosave != null && !parentAtAttach)
        {
            transform.position = targetTosave.transform.TransformPoint(pointLocalPos);
        }
    }
}
