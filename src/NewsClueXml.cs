using System.Xml.Serialization;

/// <summary>
/// A recorded news story clue of a chapter word; PhraseWord.CreateCan turns it into a
/// BingNewsResults.
/// </summary>
public class NewsClueXml
{
    [XmlAttribute]
    public string title;
    [XmlAttribute]
    public string url;
    [XmlAttribute]
    public string descrip;
    [XmlAttribute]
    public string source;
    /// <summary>
    /// Publication date, in a form DateTime.Parse reads.
    /// </summary>
    [XmlAttribute]
    public string date;
    [XmlAttribute]
    public string HiddenUrl;
}
