using UnityEngine;

/// <summary>Marker in building prefabs: localPosition is a terrain flatten point, localScale.x its radius.</summary>
public class terrainHeightAlignToBuildingScript : MonoBehaviour
{
}
