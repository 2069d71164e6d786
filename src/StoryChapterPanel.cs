using System.Xml.Serialization;

/// <summary>
/// A story panel entry of a chapter file. The name is the panel image, loaded from
/// Resources/&lt;chptr_name&gt;/&lt;name&gt;.
/// </summary>
public class StoryChapterPanel
{
    [XmlAttribute]
    public string name;
}
