/// <summary>
/// A common-word clue: a title for the clue box, a body that holds the common word, and the
/// credits of its kind (the subclasses).
/// </summary>
public abstract class CommonWordData
{
    public string labelText;
    public string bodyText;

    public abstract CwHintType CwType { get; }
}
