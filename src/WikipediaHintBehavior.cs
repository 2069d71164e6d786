/*
 * Fills a word's wiki hint slot from canned results, either after a delay in BeginHint or at once
 * in GenerateResult, and can also build a standalone presentation from one result. Each path sets
 * the slot to SUCCESS or FAILURE, copies the title, description and display URL into it, and
 * builds a WebHintPresentation whose OverrideDisplayType is set right afterwards. OnComplete and
 * GetBestResultIndex handle a live search response, preferring a random ordinary article on the
 * wiki host over disambiguation-like pages.
 */
#define _DEBUG

using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using Random = UnityEngine.Random;

public class WikipediaHintBehavior : HintBehavior
{
    public WikipediaHintBehavior( )
    {

    }

    protected override void Start( )
    {
        base.Start( );
    }

    public override HintType HType
    {
        get
        {
            return HintType.WORD_WIKI_SEARCH;
        }
    }

    public override void BeginHint( PhraseWord word, int indexOfType )
    {
        // The ordinal is stored because the coroutine and OnComplete look the slot up again later
        // by this value.
        mIndexOfType = indexOfType;

        HintCache.WSResult result = word.Hints.WikiResult( mIndexOfType );
        // Marked IN_PROGRESS before the canned lookup, so the slot already counts as in use while
        // the coroutine waits.
        result.Result = HintResult.ResultValue.IN_PROGRESS;

        result.DisplayHType = OverrideDisplayType;

        OwnerWord = word;
      
        // Only a canned result is processed here; when none exists the slot is marked FAILURE.
        ResultsCan canned = GameStateManager.GameFlow.CurFlow.GetCannedResult( HType, word );
        if ( canned != null )
        {
            StartCoroutine( ProcessCannedResults( canned ) );
        }
        else
        {
            Debug.LogWarning( "No canned wiki result for word \"" + word.Text + "\"" );
            result.Result = HintResult.ResultValue.FAILURE;
        }
    }

    /// <summary>
    /// Builds a result that belongs to no cache and no word, so no HintCache can reach it. The
    /// display type is fixed to the wiki type.
    /// </summary>
    public static RootHintPresentation CreatePresentation(Web_BingResults sr)
    {
        HintCache.WSResult result = new HintCache.WSResult( );

        Asserts.Assert( sr != null );

        result.Result = HintResult.ResultValue.SUCCESS;
        result.Body = sr.Description;
        result.DisplayUrl = sr.DisplayUrl;
        result.Title = sr.Title;
        result.XmlLookupIndex = -1;

        // The next line dereferences result.Presentation, so CreateInstance has to attach the
        // presentation to the result it receives.
        WebHintPresentation.CreateInstance( result, HintType.WORD_WIKI_SEARCH, null, true, true, sr.HiddenUrl );
        
        result.Presentation.OverrideDisplayType = HintType.WORD_WIKI_SEARCH;
        return result.Presentation;
    }

    IEnumerator ProcessCannedResults(ResultsCan can)
    {
        // Waits only when the delay is positive; with zero or a negative delay the slot is filled
        // in the same frame the coroutine starts.
        if ( can.ResultDelay > 0 )
        {
            yield return new WaitForSeconds( can.ResultDelay );
        }

        // The slot is fetched again after the wait, using the stored ordinal. The getter returns
        // the same entry unless the cache was cleared meanwhile, in which case it creates and
        // fills a new one.
        HintCache.WSResult result = OwnerWord.Hints.WikiResult( mIndexOfType );

        Web_BingResults sr = can.GetCannedResult( ) as Web_BingResults;
        Asserts.Assert( sr != null );

        result.Result = HintResult.ResultValue.SUCCESS;
        result.Body = sr.Description;
        result.DisplayUrl = sr.DisplayUrl;
        result.Title = sr.Title;
        result.XmlLookupIndex = can.XmlLookupIndex;

        RequestSecondaryActivation( );
        
        // Flags the can as consumed; ResultsCan.Reset clears the flag again.
        can.Used = true;
        WebHintPresentation.CreateInstance( result, HintType.WORD_WIKI_SEARCH, OwnerWord, true, true, sr.HiddenUrl );
        result.Presentation.OverrideDisplayType = OverrideDisplayType;

        yield break;
    }

    /// <summary>
    /// Synchronous path for restoring a known clue. It requires a non-negative lookup index and
    /// fetches that specific canned result from the word. When none exists it fails the slot and
    /// logs an error. The presentation's display override comes from h.
    /// </summary>
    public static void GenerateResult(PhraseWord w, HintType h, HintType overrideType, int indexOfType, 
                                                    int xmlLookupIndex )
    {
        Asserts.Assert( xmlLookupIndex >= 0 );

        HintCache.WSResult result = w.Hints.WikiResult( indexOfType ); 

        ResultsCan canned = w.GetCannedResult( HintType.WORD_WIKI_SEARCH, xmlLookupIndex, true );
        if ( canned == null )
        {   
            result.Result = HintResult.ResultValue.FAILURE;
            Debug.LogError( "No wiki result on word \"" + w.Text + "\" with index=" + xmlLookupIndex );
            return;
        }

        Web_BingResults sr = canned.GetCannedResult( ) as Web_BingResults;
        
        result.Result = HintResult.ResultValue.SUCCESS;
        result.Body = sr.Description;
        result.DisplayUrl = sr.DisplayUrl;
        result.Title = sr.Title;
        result.XmlLookupIndex = canned.XmlLookupIndex;

        canned.Used = true;
        WebHintPresentation.CreateInstance( result, HintType.WORD_WIKI_SEARCH, w, true, true, sr.HiddenUrl );
        result.Presentation.OverrideDisplayType = h;
    }

    /// <summary>
    /// Handles a search response. An error message or an empty result list fails the slot and
    /// clears its word lists. Otherwise the chosen result fills the slot, and ParentCache is set
    /// explicitly before the presentation is built.
    /// </summary>
    private void OnComplete( Web_BingShell results, object userParams, string query,
                            string errorMsg, JsonRequest req )
    {
        HintCache.WSResult result = OwnerWord.Hints.WikiResult( mIndexOfType );

        if ( errorMsg != null || results.d.results.Length <= 0 )
        {
            Debug.LogWarning( "HandleWikiHintResults: Search for " + query + " failed" );

            result.Result               = HintResult.ResultValue.FAILURE;
            result.TitleWords           = null;
            result.BodyWords            = null;

            return;
        }

        Web_BingResults[] rs = results.d.results;
        int bestResultIndex = GetBestResultIndex( rs, query );
        // A negative index means no result on the wiki host, so the slot is failed instead.
        if ( bestResultIndex >= 0 )
        {
            Web_BingResults r = rs[ bestResultIndex ];

            result.Title = r.Title;
            result.Body = r.Description;
            result.DisplayUrl = r.DisplayUrl;

            result.Result = HintResult.ResultValue.SUCCESS;
            result.ParentCache = OwnerWord.Hints;

            RequestSecondaryActivation( );

            WebHintPresentation.CreateInstance( result, HintType.WORD_WIKI_SEARCH, OwnerWord, true, true, r.HiddenUrl );
            result.Presentation.OverrideDisplayType = OverrideDisplayType;
        }
        else
        {
            Debug.LogWarning( "No wikipedia results returned for " + query );
            result.Result           = HintResult.ResultValue.FAILURE;
        }
    }

    /// <summary>
    /// Considers only results whose Url starts with the wiki prefix, compared case-insensitively
    /// and strictly longer than the prefix. Pages whose lowercased title mentions disambiguation,
    /// or whose description contains either refer-to phrase or the empty-page marker, become the
    /// fallback, and the last such index wins. Every other page on the host is a candidate.
    /// </summary>
    private int GetBestResultIndex( Web_BingResults[ ] r, string query )
    {
        List <int> possibles        = new List<int>( );
        int disambiguation          = -1;

        string wikiPrefix           = "http://en.wikipedia.org/";
        int wikiPrefixLen           = wikiPrefix.Length;

        string emptyPageMarker      = "main page;";

        string disMarker            = "disambiguation";
        string conceptMarker1       = "can refer to";
        string conceptMarker2       = "may refer to";

        for ( int i = 0; i < r.Length; ++i )
        {
            Web_BingResults res = r[ i ];

            if ( res.Url.Length > wikiPrefixLen && 
                string.Compare( res.Url.Substring( 0, wikiPrefixLen ), wikiPrefix, true ) == 0 )
            {
                string title = res.Title.ToLower( );
                string descr = res.Description.ToLower( );

                if ( title.Contains( disMarker ) )
                {
                    Debug.Log( "Found disambiguation page: " + title );
                    disambiguation = i;
                }
                else if ( descr.Contains( conceptMarker1 ) || descr.Contains( conceptMarker2 ) )
                {
                    Debug.Log( "Found concept page: " + descr );
                    disambiguation = i;
                }
                else if ( descr.Contains( emptyPageMarker ) )
                {
                    Debug.Log( "Found empty page: " + descr );
                    disambiguation = i;
                }
                else
                {
                    possibles.Add( i );
                }
            }
        }

        // Example: candidates at indexes 2 and 4 with a disambiguation page at 0 give 2 or 4 at
        // random, since Random.Range excludes its upper bound. With only disambiguation-like pages
        // at 0 and 3 the result is 3. With no wiki URLs it is -1.
        if ( possibles.Count > 0 )
        {
            int which = Random.Range( 0, possibles.Count );

            Debug.Log( string.Format( "Selecting Wikipedia result \"{0}\" for query \"{1}\".",
                                        r[ possibles[ which ] ].DisplayUrl,
                                        query ) );

            return possibles[ which ];
        }

        return disambiguation;
    }
}
