using UnityEngine;

/// <summary>A seat, identified by its item (tosaveid) or its POI (poigenid, poiid) and its index, for re-seating at load.</summary>
public class seatscript : MonoBehaviour
{
    public bool setid, setidpoi;
    public int poigenid;
    public Vector3d poiid;
    public uint tosaveid;
    public int seatID;

    public void SetID(int _poigenid, Vector3d _poiid, int _index, Transform _owner)
    {
        poigenid = _poigenid;
        poiid = _poiid;
        seatID = _index;
        setidpoi = true;
        setid = true;
    }
}
