using System;
using System.Xml.Serialization;

/// <summary>
/// A recorded tweet clue of a chapter word; PhraseWord.CreateCan turns it into a Tweet.
/// </summary>
public class TwitterClueXml
{
    /// <summary>
    /// Screen name of the author.
    /// </summary>
    [XmlAttribute]
    public string twit_fu;
    /// <summary>
    /// Display name of the author.
    /// </summary>
    [XmlAttribute]
    public string twit_fun;
    [XmlAttribute]
    public string twit_text;
    /// <summary>
    /// When it was tweeted, in a form DateTime.Parse reads.
    /// </summary>
    [XmlAttribute]
    public string twit_time;

    public DateTime Time
    {
        get { return DateTime.Parse(twit_time); }
    }
}
