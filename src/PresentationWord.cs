/// <summary>
/// A plain word of presentation text, shown as it is written.
/// </summary>
public class PresentationWord : DisplayableWord
{
    protected string mText;

    public PresentationWord(string text)
    {
        mText = text;
    }

    public string VisibleText { get { return mText; } }
    public string ActualText { get { return mText; } }
    public bool isPhraseWord { get { return false; } }
    public bool isIconWord { get { return false; } }
    public bool isNewline { get { return false; } }
}
