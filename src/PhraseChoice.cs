/// <summary>
/// A phrase theme on offer; PhrasePlayCounts matches its saved play records to these by theme.
/// </summary>
public class PhraseChoice
{
    public string Theme;
}
