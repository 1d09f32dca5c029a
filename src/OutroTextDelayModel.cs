/// <summary>
/// One outro line with the two waits EndingController uses.
/// </summary>
[System.Serializable]
public class OutroTextDelayModel
{
    public string line;
    public float delayFadeOut;
    public float delayFadeIn;
}
