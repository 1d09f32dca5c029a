/// <summary>
/// String keys for EventManager voice events: VivoxVoiceController listens for the first ten to
/// drive login, channel and walkie-talkie state, raises the channel keys itself when Photon joins
/// or leaves a room, and raises the last two when its login state changes. Each value writes out
/// PREFIX's text in full.
/// </summary>
public class VivoxVoiceEventTypes
{
    private const string PREFIX = "VIVOX_";
    public const string LOGIN_VOICE = "VIVOX_LOGIN_VOICE";
    public const string LOGOUT_VOICE = "VIVOX_LOGOUT_VOICE";
    public const string CONNECT_TO_CHANNEL = "VIVOX_CONNECT_TO_CHANNEL";
    public const string DISCONNECT_FROM_CHANNEL = "VIVOX_DISCONNECT_FROM_CHANNEL";
    public const string ENABLE_PUSH_TO_TALK = "VIVOX_ENABLE_PUSH_TO_TALK";
    public const string DISABLE_PUSH_TO_TALK = "VIVOX_DISABLE_PUSH_TO_TALK";
    public const string LOCAL_WALKIE_TALKIE_OPEN = "VIVOX_LOCAL_WALKIE_TALKIE_OPEN";
    public const string LOCAL_WALKIE_TALKIE_CLOSED = "VIVOX_LOCAL_WALKIE_TALKIE_CLOSED";
    public const string REMOTE_WALKIE_TALKIE_OPEN = "VIVOX_REMOTE_WALKIE_TALKIE_OPEN";
    public const string REMOTE_WALKIE_TALKIE_CLOSED = "VIVOX_REMOTE_WALKIE_TALKIE_CLOSED";
    public const string USER_LOGGED_IN = "VIVOX_USER_LOGGED_IN";
    public const string USER_LOGGED_OUT = "VIVOX_USER_LOGGED_OUT";
}
