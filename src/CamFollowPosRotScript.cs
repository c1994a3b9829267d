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
    /// Copies position and/or rotation from pos, falling back to posrot when pos is unset; rotation
    /// also comes from pos, not rot. With neither source set, nothing moves.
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
            if (pos != null)
                transform.rotation = pos.rotation;
            else if (posrot != null)
                transform.rotation = posrot.rotation;
        }
    }
}
