using System.Collections.Generic;
using UnityEngine;

/// <summary>Player-camera shader switch; the eye cameras' switches are listed in same.</summary>
public class setsubshaderplayercamscript : MonoBehaviour
{
    public List<setsubshaderplayercamscript> same = new List<setsubshaderplayercamscript>();
}
