using System.Xml.Serialization;

/// <summary>
/// A recorded image clue of a chapter word, downloaded from url when shown. The url must end in
/// .png, .jpg or .jpeg, and the sizes are whole numbers of pixels.
/// </summary>
public class ImageClueXml
{
    [XmlAttribute]
    public string url;
    [XmlAttribute]
    public string img_width;
    [XmlAttribute]
    public string img_height;
    [XmlAttribute]
    public string HiddenUrl;
}
