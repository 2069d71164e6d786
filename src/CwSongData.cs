/// <summary>
/// A song title holding the common word, with the artist, label and year.
/// </summary>
public class CwSongData : CommonWordData
{
    public string Artist;
    public string Studio;
    public string Year;

    public override CwHintType CwType
    {
        get { return CwHintType.SONG; }
    }

    /// <summary>
    /// From "Title|Year|Artist|Label", e.g. "Come Together|1969|The Beatles|Apple Records".
    /// </summary>
    public static CwSongData Instantiate(string data)
    {
        string[] parts = data.Split('|');
        CwSongData song = new CwSongData();
        song.labelText = "Song Title";
        song.bodyText = parts[0];
        song.Year = parts[1];
        song.Artist = parts[2];
        song.Studio = parts[3];
        return song;
    }
}
