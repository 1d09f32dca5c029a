using System.Collections.Generic;

/// <summary>
/// Values holds every language name in this order, English first. Each new instance builds its own
/// list.
/// </summary>
public class Languages
{
    public const string ENGLISH = "English";
    public const string DUTCH = "Dutch";
    public const string FRENCH = "French";
    public const string GERMAN = "German";
    public const string ITALIAN = "Italian";
    public const string NORWEGIAN = "Norwegian";
    public const string RUSSIAN = "Russian";
    public const string SPANISH = "Spanish";
    public const string SWEDISH = "Swedish";

    public List<string> Values;

    public Languages()
    {
        Values = new List<string>();
        this.Values.Add(ENGLISH);
        this.Values.Add(DUTCH);
        this.Values.Add(FRENCH);
        this.Values.Add(GERMAN);
        this.Values.Add(ITALIAN);
        this.Values.Add(NORWEGIAN);
        this.Values.Add(RUSSIAN);
        this.Values.Add(SPANISH);
        this.Values.Add(SWEDISH);
    }
}
