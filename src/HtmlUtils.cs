using System.Net;

/// <summary>
/// Helpers for text taken from web pages.
/// </summary>
public static class HtmlUtils
{
    /// <summary>
    /// Replaces HTML character references (&amp;amp;, &amp;quot;, &amp;lt;, &amp;#39; and the rest)
    /// with the characters they stand for.
    /// </summary>
    public static string DecodeSpecialChars(string html)
    {
        return WebUtility.HtmlDecode(html);
    }
}
