using UnityEngine;

/// <summary>On a collider: the part condition this collider stands for.</summary>
public class partconditionforward : MonoBehaviour
{
    public partconditionscript condition;
}
