/*
 * Feeds short strings to StringUtils.FastContainsUrl, which reports a likely URL and, through its
 * out parameters, a count of ASCII characters, a count of @ signs and whether the text is
 * shouting.
 */
using Xunit;

/// <summary>
/// The text checks the clue behaviours run on recorded tweets and web results.
/// </summary>
public class TextTests
{
    [Theory]
    [InlineData("see t.co.uk today", true)]
    [InlineData("at example.com/page", true)]
    [InlineData("at http://x", true)]
    [InlineData("x.info/ is not one", false)]
    [InlineData("wait... what. no/yes", false)]
    public void UrlIsSpottedByItsPeriodsAndSlashes(string text, bool url)
    {
        int ascii, at;
        bool shouting;

        // Both overloads must give the same URL answer.
        Assert.Equal(url, StringUtils.FastContainsUrl(text));
        Assert.Equal(url, StringUtils.FastContainsUrl(text, out ascii, out at, out shouting));
    }

    [Theory]
    [InlineData("WOW THIS IS GREAT news @bob", true)]
    [InlineData("WOW THIS IS great news @bob", false)]
    public void ShoutingNeedsFourWordsInCapitals(string text, bool shout)
    {
        int ascii, at;
        bool shouting;

        StringUtils.FastContainsUrl(text + " café", out ascii, out at, out shouting);

        Assert.Equal(shout, shouting);
        // The appended " café" adds five characters, four of them ASCII since é is not, giving
        // text.Length + 4; the single @ in "@bob" makes the count 1.
        Assert.Equal(text.Length + 4, ascii);
        Assert.Equal(1, at);
    }
}
