using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Gauges: needles and dial faces, each with its type and value (saved).</summary>
public class meterscript : MonoBehaviour
{
    /// <summary>Needle.</summary>
    [Serializable]
    public class meterstuff
    {
        public string tipus;
        public float value;
    }

    /// <summary>Dial face.</summary>
    [Serializable]
    public class szamlap
    {
        public string tipus;
        public float value;
    }

    public List<meterstuff> mutatok;
    public List<szamlap> szamlapok;
}
