/// <summary>
/// A line break in presentation text (the token "\n"): text packing starts a new line there.
/// </summary>
public struct NewlineWord : DisplayableWord
{
    public string VisibleText { get { return "\n"; } }
    public string ActualText { get { return "\n"; } }
    public bool isPhraseWord { get { return false; } }
    public bool isIconWord { get { return false; } }
    public bool isNewline { get { return true; } }
}
