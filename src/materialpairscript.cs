/*
 * Holds the material pair table; Awake publishes the instance in the static m.
 */
using UnityEngine;
using System;

public class materialpairscript : MonoBehaviour
{
    [Serializable]
    public class pair
    {
        public Material[] m;
    }

    public pair[] materials;
    public static materialpairscript m;

    void Awake()
    {
        m = this;
    }
}
