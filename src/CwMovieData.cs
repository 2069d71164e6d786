/// <summary>
/// A film title holding the common word, with its director and up to two actors and their roles.
/// </summary>
public class CwMovieData : CommonWordData
{
    public string Director;
    public string Actor1;
    public string Role1;
    public string Actor2;
    public string Role2;

    public override CwHintType CwType
    {
        get { return CwHintType.MOVIE; }
    }
}
