/*
 * Offline ranking check: each assigned text asset holds saved web search results, which are parsed
 * into result objects, scored by the FilterWebResults passes, and then the top entries are logged
 * and written to one text file before the app quits. The search term for each asset comes from its
 * name.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;

public class TestWebScripts : MonoBehaviour {
    /// <summary>
    /// Pairs a search term with its parsed results; the list capacity is preset to the expected
    /// result count.
    /// </summary>
    public class WebResult {
        public string SearchTerm;
        public List<Web_BingResults> AllResults;
        
        public WebResult(string searchTerm, int resultCount) {
            SearchTerm = searchTerm;
            AllResults = new List<Web_BingResults>(resultCount);
        }
    }
    
    public TextAsset[] WebResults;
    public int ResultCount = 30;
    public int ResultOffset = 5;
    public int PrintResultsCount = 5;
    
	void Start () {
        WebResult[] results = new WebResult[WebResults.Length];
        int i = 0;
        foreach (TextAsset ta in WebResults) {
            // The term is the asset name after its last underscore, so "results_pizza" gives
            // "pizza"; with no underscore LastIndexOf returns -1 and the whole name is used.
            results[i] = ParseWebResults(ta.name.Substring(ta.name.LastIndexOf('_') + 1), ta.text);
            ++i;
        }
        
        TextWriter tw = File.CreateText(@"c:\users\tester\desktop\Temp.txt");
        foreach (WebResult wr in results) {
            EvaluateResults(wr);
            PrintResults(wr, tw);
        }
        
        tw.Close();
        
        // Quits after the current frame ends, once every result set has been written and the file
        // closed.
        StartCoroutine(DoStop());
	}
    
    private IEnumerator DoStop() {
        yield return new WaitForEndOfFrame();
        
        Application.Quit();
    }
	
	void Update () {
	
	}
    
    private WebResult ParseWebResults(string searchTerm, string fullResults) {
        string[] allResults = fullResults.Split(new char[] { '\n' });
        WebResult wr = new WebResult(searchTerm, ResultCount);
        ProfileStruct psMain = new ProfileStruct();
        
        for (int looper = 0, i = ResultOffset; i < ResultOffset + ResultCount + looper; ++i) {
            string line = allResults[i];
            Web_BingResults result = ReadResult(line);
            if (result == null) {
                // the string we attempted to read wasn't a result. Don't count it and add one to looper to
                // counteract the missing count in the for loop;
                ++looper;
                continue;
            }
            wr.AllResults.Add(result);
            
        }
        psMain.Report();
        Debug.Log("Parsed results for " + searchTerm);
        
        return wr;
    }
    
    private Web_BingResults ReadResult(string line) {
        Web_BingResults wbr = new Web_BingResults();
        // A result line must split on quote-comma into exactly five fields; fields 1 to 3 lose
        // their first character and become title, description and display URL, while fields 0 and
        // 4 are not read.
        string[] props = line.Split(new string[] { "\"," }, System.StringSplitOptions.RemoveEmptyEntries);
        
        if (props.Length != 5) {
            Debug.Log(line);
            return null;
        }
        
        wbr.Title = props[1].Substring(1);
        wbr.Description = props[2].Substring(1);
        wbr.DisplayUrl = props[3].Substring(1);
        
        return wbr;
    }
    
    private void EvaluateResults(WebResult wr) {
        string noPos = PhraseWord.GetSingularLowerCase(wr.SearchTerm);
        Web_BingResults[] allResults = wr.AllResults.ToArray();
        ProfileStruct ps = new ProfileStruct();
        
        // The three passes run in this order on the same array, and the list is then refilled from
        // it, so any reordering they make shows up in the printed order.
        FilterWebResults.ScanUrlsAndInitializeRelevance(allResults, wr.SearchTerm);
        FilterWebResults.ComputePreliminaryEvaluation(allResults, wr.SearchTerm);
        FilterWebResults.EvaluateLeadingCandidates(allResults, noPos, 10, 17.5f);
        ps.Report();
        
        wr.AllResults.Clear();
        wr.AllResults.AddRange(allResults);
    }
    
    /// <summary>
    /// Writes the first PrintResultsCount results with their relevance and original index to both
    /// the console and the file.
    /// </summary>
    private void PrintResults(WebResult wr, TextWriter tr) {
        StringBuilder sb = new StringBuilder();
        sb.Append(wr.SearchTerm);
        sb.Append("\n");
        for (int i = 0; i < PrintResultsCount; ++i) {
            sb.Append(string.Format("Rating: {0}\nOriginalIndex: {1}\nTitle: {2}\nDescription: {3}\nDisplayUrl: {4}\n\n", wr.AllResults[i]._Relevance, wr.AllResults[i]._OriginalIndex, wr.AllResults[i].Title, wr.AllResults[i].Description, wr.AllResults[i].DisplayUrl));                
        }
        Debug.Log(sb.ToString());
        tr.Write(sb.ToString());
    }
}
