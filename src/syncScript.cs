using UnityEngine;

/// <summary>Network sync; this build is single player, so the local game is always the host.</summary>
public class syncScript : MonoBehaviour
{
    public static syncScript s;
    /// <summary>Connected to a session (never in single player).</summary>
    public bool connected;
    public bool isHost = true;
    public SteamP2PMenuHandlerScript.startSpawnType spawnType;

    void Awake()
    {
        s = this;
    }

    public static bool IsConnected()
    {
        return s != null && s.connected;
    }

    public static bool IsHost()
    {
        return s == null || s.isHost || !s.connected;
    }

    public static bool IsHostOrSingle()
    {
        return !IsConnected() || IsHost();
    }

    public static SteamP2PMenuHandlerScript.startSpawnType GetSpawnType()
    {
        return s != null ? s.spawnType : SteamP2PMenuHandlerScript.startSpawnType.atStart;
    }

    public static void Disconnect()
    {
        if (s != null)
        {
            s.connected = false;
        }
    }

    /// <summary>Client requests; no peer exists here, so they are only logged.</summary>
    public void SendAskItemData(uint _id)
    {
        Debug.Log("sync: ask item " + _id);
    }
    public void SendAskPoiData(int _poigenid, Vector3d _posID)
    {
        Debug.Log("sync: ask poi " + _poigenid + " " + _posID);
    }
    public void SendDmgPlayer(mpplayerscript _p, float _dmg)
    {
        Debug.Log("sync: damage player " + _dmg);
    }
}
