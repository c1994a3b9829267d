using UnityEngine;

/// <summary>A grip attached to another item: it follows targetTosave at targetAttachPos (local to the target).</summary>
public class attachgripscript : MonoBehaviour
{
    public tosaveitemscript targetTosave;
    public bool hasColliderOrTarget, colliderOrTarget;
    public int colliderOrTargetId;
    public Vector3 targetAttachPos;

    void LateUpdate()
    {
        if (targetTosave != null)
        {
            transform.position = targetTosave.transform.TransformPoint(targetAttachPos);
        }
    }
}
