/// <summary>
/// A quotation holding the common word, with who said it and where.
/// </summary>
public class CwQuotationData : CommonWordData
{
    public string Author;
    public string Source;

    public override CwHintType CwType
    {
        get { return CwHintType.QUOTATION; }
    }
}
