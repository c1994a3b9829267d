using UnityEngine;

/// <summary>Marker on each collider object of a pickupable (pickupable.cols).</summary>
public class layerScript : MonoBehaviour
{
}
