/// <summary>
/// One clue of the mouse-house subflow XML: its Name (looked up by the steps), its Type, a
/// Description, and the canned content for that type: News, Twitter or Web (Web also serves
/// wiki clues).
/// </summary>
public class GenericClue
{
    public string Name;
    public HintType Type = HintType.NONE;
    public string Description;
    public NewsClueXml News;
    public TwitterClueXml Twitter;
    public WebClueXml Web;
}
