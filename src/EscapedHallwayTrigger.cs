/*
 * Counts the players standing in an exit zone. Once at least one player is inside for fadeDelay
 * seconds, it records how many escaped, saves, sends an achievement RPC to every client and ends
 * the game 0.1 seconds later. When the zone empties, the pending countdown is cancelled. Each
 * client remembers its own player while that player is inside, and that decides which achievement
 * the client grants.
 */
using UnityEngine;

public class EscapedHallwayTrigger : MonoBehaviour {
    public float fadeDelay;

    private int playersInTrigger;
    private GameOverModel gameModel;

    private GameObject player;

    private void Start() {
        gameModel = ModelManager.instance.GetModel("GameOverState") as GameOverModel;
        // Starts the stored escape count at zero before any player can enter.
        gameModel.SetAmountOfPlayersEscaped(0);
    }
    private void OnTriggerEnter(Collider other) {
        if (other.gameObject.tag == "Player") {
            // Only the first player in starts the countdown; StartFading runs once.
            if (playersInTrigger == 0) {
                Invoke("StartFading", fadeDelay);
            }
            // player is this client's own player while it is inside.
            if (other.gameObject.GetComponent<PhotonView>().isMine) {
                player = other.gameObject;
            }
            playersInTrigger++;
        }
    }

    private void OnTriggerExit(Collider other) {
        if (other.gameObject.tag == "Player") {
            playersInTrigger--;
            if (other.gameObject == player) {
                player = null;
            }
            // With two players inside and one leaving, the count drops to 1 and the fade stays
            // scheduled; it is cancelled only when the count reaches zero.
            if (playersInTrigger <= 0) {
                CancelInvoke("StartFading");
            }

        }
    }

    private void StartFading() {
        // Counts whoever is inside when the delay ends, so 2 if both stayed in and 1 if one walked
        // out.
        gameModel.SetAmountOfPlayersEscaped(playersInTrigger);
        ModelManager.instance.SaveData();
        GetComponent<PhotonView>().RPC("FinalAchievementsUnlocked", PhotonTargets.All, new object[] { });
        // The game-over event fires 0.1 seconds after the RPC is sent.
        Invoke("TriggerGameOver", 0.1f);
    }

    [PunRPC]
    private void FinalAchievementsUnlocked() {
        // Each client checks whether its own player is inside.
        if (player != null) {
            EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", new object[] { "ENDING_ESCAPED_ALONE" });
        } else {
            EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", new object[] { "ENDING_STAYED_BEHIND" });
        }
    }

    private void TriggerGameOver() {
        EventManager.TriggerEvent("gameGameOver", new object[] { true });
    }
}
