using System.Xml.Serialization;

/// <summary>
/// One mouse-house step: after begin_delay seconds, what to do with the paper panel and with the
/// clue, then go on after next_trigger seconds (zero or less waits for the paper's Next button).
/// </summary>
public class MouseHouseXmlStep
{
    [XmlAttribute]
    public float begin_delay;
    [XmlAttribute]
    public float next_trigger;
    /// <summary>
    /// Image under Resources/MouseHouse/&lt;location code&gt;/.
    /// </summary>
    [XmlAttribute]
    public string panel_name;
    /// <summary>
    /// NONE, SHOW, CLEAR or SHOW_INSTANT.
    /// </summary>
    [XmlAttribute]
    public string panel_action;
    /// <summary>
    /// A clue_def name, or "title" for the puzzle title.
    /// </summary>
    [XmlAttribute]
    public string clue_name;
    /// <summary>
    /// NONE, SHOW, CLEAR_TO_TITLE or CLEAR_EMPTY.
    /// </summary>
    [XmlAttribute]
    public string clue_action;
}
