using System.Xml.Serialization;

/// <summary>
/// The steps of one mouse-house location, matched to MouseHouseSubflow.Locations by loc_name.
/// </summary>
public class MouseHouseXmlClues
{
    [XmlAttribute]
    public string loc_name;

    [XmlElement("step_data")]
    public MouseHouseXmlStepData step_data;
}
