#define _DEBUG

using UnityEngine;
using System;
using System.Text.RegularExpressions;
using System.IO;

public class ImdbHintBehavior : HintBehavior
{
    public static string imdbUrl = "http://www.imdb.com/";
	
	public delegate void FinishFunc(ImdbHintBehavior search);
	
	public string Title;
	public int Year;
	
	public int PullIndex;
	
	public FinishFunc WhenDone;
	
	public bool Success;
		
	public MovieResult SearchResult;
	public struct MovieResult
	{
		public string Title;

		public int ResultYear;
		
		public string Director;
		
		public string Actor1;
		public string Role1;
		
		public string Actor2;
		public string Role2;
	}
	
	protected override void Start()
	{
		base.Start();
	}
	
	public override HintType HType
	{
		get { return HintType.WORD_WIKI_SEARCH; }
	}
	
	public override void BeginHint(PhraseWord word, int indexOfType)
	{
		mIndexOfType = indexOfType;
		OwnerWord = word;
	}
	
	public static bool IsGoodResult(string title, int targetYear, out int actualYear)
	{
		// imdb results look like this: The Sound of Music (1965)
		Match m = Regex.Match(title, ".*\\((\\d+)\\).*");
		int y;
		// Accepts a title whose parenthesised number is within one year of the target, so for a
		// target of 1965 the years 1964, 1965 and 1966 pass and 1963 fails.
		if (m.Success && int.TryParse(m.Groups[1].Value, out y) && Mathf.Abs(y-targetYear) < 2) 
		{
			actualYear = y;
			return true;
		}
		Debug.Log("Failed " + title);
		
		
		// -1 is returned on failure so that callers never read a stale year.
		actualYear = -1;
		return false;
	}
	
	/// <summary>
	/// Needs at least two "Actor: Role ·" pairs after "Actors:". A cast entry with no role, such as
	/// "Wendy Crewson ·", cannot fill an actor and role pair.
	/// </summary>
	public static bool ParseResult(string description, int year, out MovieResult r)
	{
		// A typical description looks like this:
		// There's more to life than rocking. Again, from the school newspaper, the identified Suzie Quatro as "a big mama with <b>...</b> Director: Richard Marquand.<b>&hellip;</b> Actors: Jon Pertwee: Worzel Gummidge · Tony Robinson: Bagpuss · Robert Hardy: Herbert Montmorency · Wendy Crewson · View the top 10 most popular movies and TV shows today.
		// The part we are interested in is: Director: Richard Marquand. Actors: Jon Pertwee: Worzel Gummidge · Tony Robinson: Bagpuss · Robert Hardy: Herbert Montmorency ·  
		// So the regular expression to match that is.
		//         Director\:\s+(.*)\.\s+Actors?\:\s+(.*?)\:\s+(.*?)\s+·\s+(.*?)\:\s+(.*?)\s+·
		r = new MovieResult();
		// The year is stored even when the match fails, so a caller can still read it from r.
		r.ResultYear = year;
		// Group 1 is greedy up to the last ". Actors:" in the text, while the actor and role
		// groups are lazy, so each one stops at the first ": " or " · " after it.
		Match m = Regex.Match(description, "Director\\:\\s+(.*)\\.\\s+Actors?\\:\\s+(.*?)\\:\\s+(.*?)\\s+·\\s+(.*?)\\:\\s+(.*?)\\s+·");
		if (m.Success)
		{
			r.Director = m.Groups[1].Value;
			r.Actor1 = m.Groups[2].Value;
			r.Role1 = m.Groups[3].Value;
			r.Actor2 = m.Groups[4].Value;
			r.Role2 = m.Groups[5].Value;
		    return true;
		}
		else
		{
		    Debug.LogWarning("Failed to match: " + description);
		    return false;
		}
	}
	
	
    /// <summary>
    /// WhenDone is invoked on every path, including errors and empty results, so the listener is
    /// always told once. Success is set only when parsing works.
    /// </summary>
    void OnComplete(Web_BingShell results, System.Object userParams, string query, string errorMsg, JsonRequest req)
    {
        if (errorMsg != null || results.d.results.Length <= 0)
        {
            Debug.LogWarning("ImdbHintBehavior: Search for " + query + " failed");
            if (WhenDone != null)
            {
                WhenDone(this);
            }
            return;
        }

        Web_BingResults[] r = results.d.results;

        int imdbLen = imdbUrl.Length;
        int validIndex = -1;
        int bestIndex = -1;
        int year = -1;
        for (int i = 0; i < r.Length; i++)
        {
            Web_BingResults result = r[i];
            // The URL must be longer than the imdb prefix and start with it, ignoring case. The
            // first such result with a good year wins.
            if (result.Url.Length > imdbLen && string.Compare(result.Url.Substring(0, imdbLen), imdbUrl, true) == 0
                && IsGoodResult(result.Title, Year, out year))
            {
                validIndex = i;
                bestIndex = i;
                break;
            }
        }
        
        // bestIndex is set in the same place as validIndex, so the two tests always agree.
        if (validIndex >= 0 || bestIndex >= 0)
        {

            Web_BingResults result = r[bestIndex];
            
            // SearchResult is filled by the out parameter even when parsing fails. Its Title is
            // then overwritten with the searched Title, not the result's own title.
            if (ParseResult(result.Description, year, out SearchResult))
            {
                SearchResult.Title = Title;
                Success = true;
            }
            else
            {
                LogResults(results.d.results);
            }

            if (WhenDone != null)
            {
                WhenDone(this);
            }
        }
        else
        {
                LogResults(results.d.results);

            Debug.LogWarning("No imdb results returned for " + query);

            if (WhenDone != null)
            {
                WhenDone(this);
            }
        }
    }

    void LogResults(Web_BingResults[] r)
    {
        int imdbLen = imdbUrl.Length;
        // Each call appends the searched title and year, then every result with a URL longer than
        // the imdb prefix, then "Done".
        try
        {
        TextWriter tw = File.AppendText("c:\\users\\player1\\desktop\\Temp.txt");
        tw.WriteLine(string.Format("{0}|{1}", Title, Year));
        foreach (Web_BingResults result in r)
        {
            if (result.Url.Length > imdbLen)
            {
                   tw.WriteLine(result.Url);
                          tw.WriteLine(result.Title);
                tw.WriteLine(result.Description);
            }
        }
        tw.WriteLine("Done");
        tw.Close();
        }
        catch (Exception e)
        {
            Debug.LogWarning("ImdbHintBehavior: could not write results log: " + e.Message);
        }
       
    }
}
