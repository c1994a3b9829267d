using UnityEngine;

/// <summary>Weapon handling state set by the hand code; isAttacking is true while a swing is in progress.</summary>
public class weaponhandlingscript : MonoBehaviour
{
    public bool isAttacking;
}
