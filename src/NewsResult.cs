/*
 * Data shapes for a news search reply, with a ToString that prints one article as four labelled
 * lines.
 */
using System;

public class BingNewsResults
{
	public string ID;
    public string Title;
    public string Url;
    public string Source; // Source of the news article
    public string Description;
    public string Date;
	public string HiddenUrl;
	public float Relevance;

    public override string ToString()
    {
        // DateTime.Parse uses the current culture and throws on a null or unparseable Date.
        DateTime dt = DateTime.Parse(Date);
        return string.Format("Title: {0}\nDescription:{1}\nSource:{2}\nDate:{3}", Title, Description, Source, dt.ToString());
    }
}

public class BingNewsResultsData
{
	public BingNewsResults[] results;
}

public class NewsResultsCollection
{
	public BingNewsResultsData d;
}
