/// <summary>
/// A book title holding the common word.
/// </summary>
public class CwBookData : CommonWordData
{
    public string Author;

    public override CwHintType CwType
    {
        get { return CwHintType.BOOK; }
    }
}
