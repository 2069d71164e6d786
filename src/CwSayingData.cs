/// <summary>
/// A saying holding the common word; no credits.
/// </summary>
public class CwSayingData : CommonWordData
{
    public override CwHintType CwType
    {
        get { return CwHintType.SAYING; }
    }
}
