using System.Xml.Serialization;

/// <summary>
/// A location's steps, in the order they run.
/// </summary>
public class MouseHouseXmlStepData
{
    [XmlElement("steps")]
    public MouseHouseXmlStep[] steps;
}
