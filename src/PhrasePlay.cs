using System.Xml.Serialization;

/// <summary>
/// Saved record of one phrase theme: whether it has been played. Exists is working state of
/// PhrasePlayCounts.ProcessChoices (the theme is still on offer) and is not saved.
/// </summary>
public class PhrasePlay
{
    public string Theme;
    public bool Played;
    [XmlIgnore]
    public bool Exists;

    /// <summary>
    /// For XmlSerializer.
    /// </summary>
    public PhrasePlay()
    {
    }

    /// <summary>
    /// A newly offered theme: unplayed and existing.
    /// </summary>
    public PhrasePlay(string theme)
    {
        Theme = theme;
        Played = false;
        Exists = true;
    }
}
