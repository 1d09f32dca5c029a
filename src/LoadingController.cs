using UnityEngine.SceneManagement;

/// <summary>
/// Scene changes by build index, locally or through PUN.
/// </summary>
public static class LoadingController
{
    /// <summary>
    /// The values are the scenes' build indices; MenuInputController looks a member up for every
    /// active build index, so each index in the build has one.
    /// </summary>
    public enum Scenes
    {
        SPLASH_SCREEN = 0,
        WARNING_SCREEN = 1,
        INFO_SCREEN = 2,
        MAIN_MENU = 3,
        OPTIONS_SCENE = 4,
        LOBBY_SCENE = 5,
        GAME_SCENE = 6,
        GAME_OVER = 7
    }

    public static void LoadScene(Scenes scene)
    {
        SceneManager.LoadScene((int)scene);
    }

    /// <summary>
    /// Loads through PUN's level loading. RoomSystem calls it on every client, so each loads it
    /// itself.
    /// </summary>
    public static void LoadSceneWithPhoton(Scenes scene)
    {
        PhotonNetwork.LoadLevel((int)scene);
    }
}
