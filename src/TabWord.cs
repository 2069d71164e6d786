/// <summary>
/// A tab in presentation text (the token "\t").
/// </summary>
public struct TabWord : DisplayableWord
{
    public string VisibleText { get { return "\t"; } }
    public string ActualText { get { return "\t"; } }
    public bool isPhraseWord { get { return false; } }
    public bool isIconWord { get { return false; } }
    public bool isNewline { get { return false; } }
}
