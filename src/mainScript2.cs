using UnityEngine;

/// <summary>Second scene hub: the input object for the player and the VR menu canvas.</summary>
public class mainScript2 : MonoBehaviour
{
    public static mainScript2 s;
    /// <summary>Input handed to the spawned player.</summary>
    public inputscript inp;
    /// <summary>Distance of the VR menu canvas in front of the head.</summary>
    public float vrCanvDistance = 1.5f;

    void Awake()
    {
        s = this;
        if (inp == null)
        {
            inp = GetComponent<inputscript>();
        }
    }

    /// <summary>In VR, puts the menu canvas in world space in front of the player's head when the menu opens.</summary>
    public void UpdVRCanv(bool _openedMenu)
    {
        var m = mainscript.s.menu;
        if (!mainscript.IsVR() || !_openedMenu || m == null || m.canv == null || mainscript.s.player == null || mainscript.s.player.Cam == null)
        {
            return;
        }

        Transform head = mainscript.s.player.Cam.transform;
        Vector3 forward = Vector3.ProjectOnPlane(head.forward, Vector3.up).normalized;
        m.canv.renderMode = RenderMode.WorldSpace;
        m.canv.transform.position = head.position + forward * vrCanvDistance;
        m.canv.transform.rotation = Quaternion.LookRotation(forward);
    }
}
