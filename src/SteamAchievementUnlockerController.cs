/*
 * Forwards ACHIEVEMENT_UNLOCKED bus events, between Start and OnDestroy, to a static method that
 * marks the named Steam achievement and stores stats.
 */
using UnityEngine;
using Steamworks;
using UnityEngine.Events;

public class SteamAchievementUnlockerController : MonoBehaviour
{
    void Start()
    {
         EventManager.StartListening("ACHIEVEMENT_UNLOCKED", NewAchievementUnlocked);
    }

    void OnDestroy()
    {
        EventManager.StopListening("ACHIEVEMENT_UNLOCKED", NewAchievementUnlocked);
    }

    private void NewAchievementUnlocked(object[] achievement)
    {
        // The payload's first element must be the achievement name as a string, or the cast
        // throws.
        UnlockAchievement((string)achievement[0]);
    }

    public static void UnlockAchievement(string AchievementName)
    {
        Debug.LogError("Achievement Unlocked: " + AchievementName);
        if (SteamManager.Initialized){
            bool achieved;

            SteamUserStats.GetAchievement(AchievementName, out achieved);
            // Already earned achievements skip the set and store calls.
            if (!achieved)
            {
                SteamUserStats.SetAchievement(AchievementName);
                SteamUserStats.StoreStats();
            }
        }
    }
}
