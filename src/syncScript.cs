using UnityEngine;

/// <summary>Network sync; this build is single player, so the local game is always the host.</summary>
public class syncScript : MonoBehaviour
{
    public static syncScript s;
    /// <summary>Connected to a session (never in single player).</summary>
    public bool connected;
    public bool isHost = true;
    public SteamP2PMenuHandlerScript.startSpawnType spawnType;

    void Awake() { s = this; }

    public static bool IsConnected() => s != null && s.connected;
    public static bool IsHost() => s == null || s.isHost || !s.connected;
    public static bool IsHostOrSingle() => !IsConnected() || IsHost();
    public static SteamP2PMenuHandlerScript.startSpawnType GetSpawnType() => s != null ? s.spawnType : SteamP2PMenuHandlerScript.startSpawnType.atStart;
    public static void Disconnect() { if (s != null) s.connected = false; }

    /// <summary>Client requests; no peer exists here, so they are only logged.</summary>
    public void SendAskItemData(uint id) { Debug.Log("sync: ask item " + id); }
    public void SendAskPoiData(int poigenid, Vector3d posID) { Debug.Log("sync: ask poi " + poigenid + " " + posID); }
    public void SendDmgPlayer(mpplayerscript p, float dmg) { Debug.Log("sync: damage player " + dmg); }
}
