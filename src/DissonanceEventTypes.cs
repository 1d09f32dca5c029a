/*
 * Event names for walkie-talkie and push-to-talk voice state. The class is a MonoBehaviour but
 * only holds constants.
 */
using UnityEngine;

public class DissonanceEventTypes : MonoBehaviour
{
    /// <summary>
    /// This is joined with no separator, for example "DISSONANCELOCAL_WALKIE_TALKIE_OPEN".
    /// </summary>
    private const string PREFIX = "DISSONANCE";

    public const string LOCAL_WALKIE_TALKIE_OPEN = PREFIX + "LOCAL_WALKIE_TALKIE_OPEN";

    public const string LOCAL_WALKIE_TALKIE_CLOSED = PREFIX + "LOCAL_WALKIE_TALKIE_CLOSED";

    public const string REMOTE_WALKIE_TALKIE_OPEN = PREFIX + "REMOTE_WALKIE_TALKIE_OPEN";

    public const string REMOTE_WALKIE_TALKIE_CLOSED = PREFIX + "REMOTE_WALKIE_TALKIE_CLOSED";

    public const string ENABLE_PUSH_TO_TALK = PREFIX + "ENABLE_PUSH_TO_TALK";

    public const string DISABLE_PUSH_TO_TALK = PREFIX + "DISABLE_PUSH_TO_TALK";
}
