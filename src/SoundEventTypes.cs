/// <summary>
/// Holds sound event names shared by the audio controllers. Several equal literal strings used
/// elsewhere, such as the soundtrack started and ended names RoamingMusicController subscribes to,
/// so both sides must change together.
/// </summary>
public class SoundEventTypes
{
    public const string PUZZLE_SOUNDTRACK_STARTED = "soundPuzzleSoundtrackStarted";

    public const string PUZZLE_SOUNDTRACK_ENDED = "soundPuzzleSoundtrackEnded";

    public const string PAUSE_PUZZLE_AUDIO = "soundPausePuzzleAudio";

    public const string DEMPEN_PUZZLE_MUSIC = "soundDempenPuzzleAudio";

    public const string PLAY_FIRST_ROAMING_TRACK = "soundPlayFirstRoamingTrack";

    public const string GAME_OVER_SOUND = "soundGameOverSound";

    public const string PLAY_AUDIO_AT_PLAYER = "soundPLAY_AUDIO_AT_PLAYER";

    public const string PLAY_2D_AUDIO = "soundPLAY_2D_AUDIO";
}
