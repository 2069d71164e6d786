using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

/// <summary>
/// The mouse-house subflow XML: for each location (clues, by loc_name) the steps it runs, and the
/// clues those steps show (clue_def, looked up by name with GetClue). OnLoadComplete must run
/// after deserializing.
/// </summary>
[XmlRoot("MouseHouseSubflowData")]
public class MouseHouseSubflowData
{
    [XmlElement("clues")]
    public MouseHouseXmlClues[] clues;

    [XmlElement("clue_def")]
    public GenericClue[] clue_def;

    protected Dictionary<string, GenericClue> mClueLookup;

    /// <summary>
    /// Indexes the clues by name and writes what was loaded to sb, with a warning for each step
    /// naming a clue that is not defined ("title" is the puzzle title, not a clue).
    /// </summary>
    public void OnLoadComplete(StringBuilder sb)
    {
        mClueLookup = new Dictionary<string, GenericClue>();
        if (clue_def != null)
        {
            foreach (GenericClue c in clue_def)
            {
                mClueLookup[c.Name] = c;
                sb.AppendFormat("Clue {0}: {1}\n", c.Name, c.Type);
            }
        }
        if (clues != null)
        {
            foreach (MouseHouseXmlClues loc in clues)
            {
                MouseHouseXmlStep[] steps = loc.step_data == null ? null : loc.step_data.steps;
                int count = steps == null ? 0 : steps.Length;
                sb.AppendFormat("Location {0}: {1} steps\n", loc.loc_name, count);
                for (int i = 0; i < count; i++)
                {
                    string name = steps[i].clue_name;
                    if (!string.IsNullOrEmpty(name) && name != "title" && !mClueLookup.ContainsKey(name))
                        sb.AppendFormat("  WARNING: step {0} names unknown clue {1}\n", i, name);
                }
            }
        }
    }

    /// <summary>
    /// The clue with this name; null when there is none.
    /// </summary>
    public GenericClue GetClue(string name)
    {
        GenericClue c;
        if (name != null && mClueLookup.TryGetValue(name, out c))
            return c;
        return null;
    }
}
