/*
 * Passes the init value on to the assigned randomRock's FStart, and does nothing when none is set.
 */
using UnityEngine;

public class RandomSpawnedObjScript : MonoBehaviour
{
    public Vector2 pos;
    public randomRock mountain;

    public void FStart(int init)
    {
        if (mountain != null)
        {
            mountain.FStart(init);
        }
    }
}
