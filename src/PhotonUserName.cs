using UnityEngine;

/// <summary>
/// The PhotonUserName is now unused as it was used for changing the name of the User. 
/// Now it is simply a Script that cycles trough a number of Random names and gives
/// the <see cref="PhotonNetwork"/> that name, from a as well defined name list in <see cref="RandomNamesList"/>.
/// 
/// Would it be used now it would have the same effect on the game as before.
/// </summary>
public class PhotonUserName : MonoBehaviour
{
    private void Start()
    {
        // Random.Range with int bounds excludes the maximum, so every index is valid; an empty
        // list would throw.
        PhotonNetwork.playerName = RandomNamesList.names[Random.Range(0, RandomNamesList.names.Length)];
    }
}
