// Stand-in for Photon PUN (classic): PhotonPlayer, one client in a room. The local player is one
// object for the whole session; its ID is the actor number given by the room it is in (-1 outside).
using ExitGames.Client.Photon;

public class PhotonPlayer
{
    internal readonly bool isLocal;
    private readonly Hashtable customProperties = new Hashtable();

    internal PhotonPlayer(bool isLocal, int id, string nickName)
    {
        this.isLocal = isLocal;
        ID = id;
        NickName = nickName;
    }

    public int ID { get; internal set; }

    public string NickName { get; set; }

    public Hashtable CustomProperties
    {
        get { return customProperties; }
    }

    // Merges the given properties in; a null value removes its key.
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null)
        {
            return;
        }
        foreach (var entry in propertiesToSet)
        {
            if (entry.Value == null)
            {
                customProperties.Remove(entry.Key);
            }
            else
            {
                customProperties[entry.Key] = entry.Value;
            }
        }
    }

    public override string ToString()
    {
        return "#" + ID + " '" + NickName + "'";
    }
}
