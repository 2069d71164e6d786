/*
 * Reads a text asset of title and year lines separated by '|', then looks each movie up one at a
 * time through a temporary ImdbHintBehavior, waiting for its WhenDone callback before starting the
 * next lookup. Successful results and failed entries go into two lists, and after the last query
 * both lists are written out as '|'-separated text files. The lists are created inside RunTest and
 * PerformQueries, so the callbacks and the writer depend on that coroutine having started first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// This was a tool put together to extract movie information from the imdb for the movies used by Incredibliverse
///  to determine puzzle word links (ie. actor, director info).  It's not so convenient to use because you have to
///  transfer the output text from the console to a text file manually afterwards (since the webservice does not
///  seem to be reliable about returning results between recent queries).
/// </summary>
public class PullMovieResults : MonoBehaviour
{
    public struct MovieStruct
    {
        public string Title;
        public int Year;
        public MovieStruct(string t, int y) { Title = t; Year = y; }
    }
    /// <summary>
    /// The position of each movie in this list is the PullIndex given to its query, which is how
    /// HandleImdbResult finds the entry to record as a failure.
    /// </summary>
    List<MovieStruct> Movies;
    List<ImdbHintBehavior.MovieResult> Results;
    List<MovieStruct> Failures;

    public TextAsset MovieText;

    /// <summary>
    /// Handshake flag: PerformQueries clears it after starting each query and polls it, and
    /// HandleImdbResult sets it when the result arrives.
    /// </summary>
    bool ResultReady = false;

    void Start()
    {
        StartCoroutine(RunTest());
    }

    IEnumerator RunTest()
    {
        yield return new WaitForSeconds(1f);

        Movies = new List<MovieStruct>(128);

        ReadMovies();
        yield return StartCoroutine(PerformQueries());
    }

    void ReadMovies()
    {
        // A line such as "Alien|1979" becomes Title "Alien" and Year 1979. Lines with fewer than
        // two fields, including an empty line after the final '\n', are skipped, and fields after
        // the second are ignored.
        string[] splits = MovieText.text.Split('\n');
        foreach (string line in splits)
        {
            string[] fields = line.Split('|');
            if (fields.Length > 1)
            {
                MovieStruct m = new MovieStruct(fields[0], int.Parse(fields[1]));
                Movies.Add(m);
            }
        }
    }

    void HandleImdbResult(ImdbHintBehavior search)
    {
        if (search.Success)
        {
            Results.Add(search.SearchResult);            
        }
        else
        {
            Failures.Add(Movies[search.PullIndex]);
            Debug.LogWarning("Search for " + search.Title + " failed");
        }
        ResultReady = true;
    }

    IEnumerator PerformQueries()
    {
        Failures = new List<MovieStruct>();
        Results = new List<ImdbHintBehavior.MovieResult>();
        
        ResultReady = true;
        for (int i = 0; i < Movies.Count; ++i)
        {
            GameObject go = new GameObject();
            ImdbHintBehavior hint = null;
            hint = go.AddComponent<ImdbHintBehavior>();
            hint.PullIndex = i;
            
            hint.WhenDone = (ImdbHintBehavior search) => HandleImdbResult(search);

            hint.Title = Movies[i].Title;
            hint.Year = Movies[i].Year;
            hint.BeginHint(null, i);

            ResultReady = false;
            // Polls once per frame, so the queries run strictly one after another.
            while (!ResultReady)
            {
                yield return new WaitForEndOfFrame();
            }

            // Logs progress for i = 0, 10, 20 and so on, printing i + 1 as a 1-based count.
            if (i % 10 == 0)
            {
                Debug.Log(String.Format("Completed query {0} of {1} ({2}).", i + 1, Movies.Count, Movies[i].Title));
            }
            
            // The query object is destroyed only after its callback has recorded the result.
            Destroy(go);
        }

        Debug.Log("Successfully obtained " + Results.Count + " results.");
        WriteResults();
    }

    void WriteResults()
    {
        TextWriter tw = new StreamWriter("c:\\users\\dalsalor\\desktop\\MovieResults.txt");
        
        StringBuilder sb = new StringBuilder();
        
        foreach (ImdbHintBehavior.MovieResult mr in Results)
        {
            sb.Append(mr.Title);
            sb.Append("|");
            sb.Append(mr.ResultYear);
            sb.Append("|");
            sb.Append(mr.Director);
            sb.Append("|");
            sb.Append(mr.Actor1);
            sb.Append("|");
            sb.Append(mr.Role1);
            sb.Append("|");
            sb.Append(mr.Actor2);
            sb.Append("|");
            sb.Append(mr.Role2);
            sb.Append("\n");

            tw.Write(sb.ToString());
            // Clears the builder so that each movie is written as its own line.
            sb.Length = 0;
        }

        Debug.LogWarning("Results complete");
        tw.Close();

        // Failures are written in the same Title|Year layout that ReadMovies parses.
        tw = new StreamWriter("c:\\users\\dalsalor\\desktop\\Failures.txt");
        foreach (MovieStruct ms in Failures)
        {
            tw.Write(string.Format("{0}|{1}\n", ms.Title, ms.Year));
        }

        tw.Close();
    }
}
