/// <summary>
/// Fade event names. These use a lowercase "fade" prefix.
/// </summary>
public class FadeEventTypes
{
     public const string FADE_IN = "fadeFadeIn";
     public const string FADE_OUT = "fadeFadeOut";

     public const string FADE_OUT_COMPLETE = "fadeFadeOutComplete";
     public const string FADE_IN_COMPLETE = "fadeFadeInComplete";

     public const string TELEPORT_PLAYER_FADE_OUT_COMPLETE = "fadeTELEPORT_PLAYER_FADE_OUT_COMPLETE";
}
