/// <summary>Multiplayer menu types: where a joining client spawns.</summary>
public class SteamP2PMenuHandlerScript
{
    public enum startSpawnType
    {
        atStart, Host
    }
}
