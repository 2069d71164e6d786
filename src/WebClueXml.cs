using System.Xml.Serialization;

/// <summary>
/// A recorded web page clue of a chapter word. ctype says which clue it serves: "web", "wiki" or
/// "hacker"; PhraseWord.CreateCan turns it into a Web_BingResults of that type.
/// </summary>
public class WebClueXml
{
    [XmlAttribute]
    public string title;
    /// <summary>
    /// The address shown to the player.
    /// </summary>
    [XmlAttribute]
    public string url;
    [XmlAttribute]
    public string descrip;
    [XmlAttribute]
    public string ctype;
    /// <summary>
    /// The address shown while the word is unsolved.
    /// </summary>
    [XmlAttribute]
    public string HiddenUrl;

    /// <summary>
    /// "wiki" is a Wikipedia clue and "hacker" a hacker clue; anything else is a web search clue.
    /// </summary>
    public HintType HType
    {
        get
        {
            string t = ctype == null ? string.Empty : ctype.ToLower();
            if (t == "wiki")
                return HintType.WORD_WIKI_SEARCH;
            if (t == "hacker")
                return HintType.WORD_HACKER_HINT;
            return HintType.WORD_WEB_SEARCH;
        }
    }
}
