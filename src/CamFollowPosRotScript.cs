using UnityEngine;

public class CamFollowPosRotScript : MonoBehaviour
{
    public bool update;
    public bool prerender;
    public bool bpos, brot;
    public Transform posrot, pos, rot;

    void Update()
    {
        if (!update)
            return;
        Upd();
    }

    /// <summary>
    /// OnPreRender only fires for a Camera on this object, so prerender matters only there; it
    /// syncs after other Update calls have moved the source.
    /// </summary>
    void OnPreRender()
    {
        if (!prerender)
            return;
        Upd();
    }

    /// <summary>
    /// Copies position from pos and rotation from rot, each falling back to posrot when unset.
    /// With neither source set, nothing moves.
    /// </summary>
    public void Upd()
    {
        if (bpos)
        {
            if (pos != null)
                transform.position = pos.position;
            else if (posrot != null)
                transform.position = posrot.position;
        }
        if (brot)
        {
            if (rot != null)
                transform.rotation = rot.rotation;
            else if (posrot != null)
                transform.rotation = posrot.rotation;
        }
    }
}
