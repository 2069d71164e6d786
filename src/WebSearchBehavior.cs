/*
 * Picks one web search result for a word's web-hint slot and builds a WebHintPresentation for it.
 * A recorded ResultsCan is served by a coroutine after its delay. Otherwise an earlier successful
 * result on the same word that still has unused entries is filtered again. Live results from
 * OnComplete go through the same FilterResults coroutine, which scores the list over several
 * frames, draws a random index from a leading pool, steps past weak or used entries and marks the
 * pick used, so repeated hints on one list show different results.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;



public class WebSearchBehavior : HintBehavior
{
	/// <summary>
	/// Added to each result's _OriginalIndex, only for the selection log message.
	/// </summary>
	int mOffset;
	
	protected override void Start ()
	{
		base.Start();
	}

	public override HintType HType
	{
		get { return HintType.WORD_WEB_SEARCH; }
	}

    /// <summary>
    /// Marks the slot IN_PROGRESS and serves the flow's recorded result, or else reuses an earlier
    /// result; with neither it is a FAILURE.
    /// </summary>
    public override void BeginHint(PhraseWord word, int indexOfType)
    {
        mIndexOfType = indexOfType;
        OwnerWord = word;
        HintCache.WwwSearchResult result = word.Hints.WebResult(mIndexOfType);
        result.DisplayHType = OverrideDisplayType;
        result.Result = HintResult.ResultValue.IN_PROGRESS;
        ResultsCan can = GameStateManager.GameFlow.CurFlow.GetCannedResult(HType, word);
        if (can != null)
        {
            StartCoroutine(ProcessCannedResults(can));
            return;
        }
        if (!CheckForExistingResults())
        {
            result.Result = HintResult.ResultValue.FAILURE;
        }
    }

    /// <summary>
    /// An error sets the slot to FAILURE; otherwise filtering runs as a coroutine, and
    /// FilterResults handles an empty list.
    /// </summary>
    void OnComplete(Web_BingShell results, System.Object userParams, string query, string errorMsg, JsonRequest req)
    {
        Asserts.Assert(PhraseObject.ActivePhrase != null);
        HintCache.WwwSearchResult res = OwnerWord.Hints.WebResult(mIndexOfType);
        Debug.Log("Received results");
        if (errorMsg != null)
        {
            ErrorDialog.instance.ErrorString = errorMsg;
            res.Result = HintResult.ResultValue.FAILURE;
        }
        else
        {
            Web_BingResults[] r = results.d.results;
            StartCoroutine(FilterResults(r, res, req));
        }
    }

    /// <summary>
    /// Standalone presentation from one result: no owner word, XmlLookupIndex -1, and the type
    /// fixed to WORD_WEB_SEARCH.
    /// </summary>
    public static RootHintPresentation CreatePresentation(Web_BingResults sr)
    {
        HintCache.WwwSearchResult result = new HintCache.WwwSearchResult();
        Asserts.Assert(sr != null);
        result.Result = HintResult.ResultValue.SUCCESS;
        result.Body = sr.Description;
        result.DisplayUrl = sr.DisplayUrl;
        result.Title = sr.Title;
        result.XmlLookupIndex = (-1);
      
        WebHintPresentation.CreateInstance(result, HintType.WORD_WEB_SEARCH, null, true, true, sr.HiddenUrl);

        result.Presentation.OverrideDisplayType = HintType.WORD_WEB_SEARCH;

        return result.Presentation;

    }

    IEnumerator ProcessCannedResults(ResultsCan can)
    {
        if (can.ResultDelay > 0)
        {
            yield return new WaitForSeconds(can.ResultDelay);
        }

        HintCache.WwwSearchResult result = OwnerWord.Hints.WebResult(mIndexOfType);

        Web_BingResults sr = can.GetCannedResult() as Web_BingResults;

        Asserts.Assert(sr != null);
        result.Result = HintResult.ResultValue.SUCCESS;
        result.Body = sr.Description;
        result.DisplayUrl = sr.DisplayUrl;
        result.Title = sr.Title;
        result.XmlLookupIndex = (can.XmlLookupIndex);
        RequestSecondaryActivation();
        can.Used = true;

        WebHintPresentation.CreateInstance((WebHintResult)result, HintType.WORD_WEB_SEARCH, OwnerWord, true, true, sr.HiddenUrl);


        result.Presentation.OverrideDisplayType = OverrideDisplayType;

        FridgeHintInput.HintListener.RequestTo(HintType.WORD_WEB_SEARCH, mIndexOfType);
    }

    /// <summary>
    /// Fills slot indexOfType on w from the canned result at xmlLookupIndex and shows it as type h;
    /// a missing can sets FAILURE and logs an error.
    /// </summary>
    public static void GenerateResult(PhraseWord w, HintType h, HintType overrideType, int indexOfType, int xmlLookupIndex)
    {
        Asserts.Assert(xmlLookupIndex >= 0);
        HintCache.WwwSearchResult res = w.Hints.WebResult(indexOfType);
        ResultsCan can = w.GetCannedResult(HintType.WORD_WEB_SEARCH, xmlLookupIndex, true);
        if (can == null)
        {
            res.Result = HintResult.ResultValue.FAILURE;
            Debug.LogError("No web result on word \"" + w.Text + "\" with index=" + xmlLookupIndex);
            return;
        }

        Web_BingResults sr = can.GetCannedResult() as Web_BingResults;

        res.Result = HintResult.ResultValue.SUCCESS;
        res.Body = sr.Description;
        res.DisplayUrl = sr.DisplayUrl;
        res.Title = sr.Title;
        res.XmlLookupIndex = (can.XmlLookupIndex);
        can.Used = true;

        WebHintPresentation.CreateInstance(res, HintType.WORD_WEB_SEARCH, w, true, true, sr.HiddenUrl);
        res.Presentation.OverrideDisplayType = h;
    }
	
	/// <summary>
	/// Filters the earlier result's AllResults again into this slot, with no request. Because the
	/// _Used flags live on the shared Web_BingResults objects, entries already shown are stepped
	/// over.
	/// </summary>
	bool CheckForExistingResults(){
		HintResult[] r = OwnerWord.AllResultsOfType(HType);
		foreach(HintResult hr in r)
		{
			HintCache.WwwSearchResult wwr = hr as HintCache.WwwSearchResult;
			if (wwr != null && wwr.HasUnusedResults && wwr.Result == HintResult.ResultValue.SUCCESS)
			{
				StartCoroutine(FilterResults(wwr.AllResults, OwnerWord.Hints.WebResult(mIndexOfType), null));
				return true;
			}	
		}
				
		return false;
	}

    IEnumerator FilterResults(Web_BingResults[] r, HintCache.WwwSearchResult result, JsonRequest req)
    {

        // The WaitForEndOfFrame yields split the scoring work across frames.
        yield return new WaitForEndOfFrame();

        string lcWord = OwnerWord.ActualText.ToLower();
        string lemma = OwnerWord.SingularLowercaseText;

        FilterWebResults.ScanUrlsAndInitializeRelevance(r, lcWord);
        FilterWebResults.ComputePreliminaryEvaluation(r, lcWord);

       
        yield return new WaitForEndOfFrame();

        int poolSize = FilterWebResults.EvaluateLeadingCandidates(r, lemma, HintFactory.WebSearchParams.SolutionPoolSize,
            HintFactory.WebSearchParams.RelevanceThreshold);


        // The pool is at least 5, but never larger than the number of results in r.
        poolSize = Mathf.Min(Mathf.Max(poolSize, 5), r.Length);
        // Reached only when r is empty: Max(0, 5) = 5, then Min(5, 0) = 0.
        if (poolSize == 0)
        {
            result.Result = HintResult.ResultValue.FAILURE;
            yield break;
        }
        // Unity's integer Random.Range excludes its upper bound, so a poolSize of 5 yields an
        // index from 0 to 4.
        int chosenIndex = UnityEngine.Random.Range(0, poolSize);
        float minRelevance = HintFactory.WebSearchParams.SelectionRelevanceMinimum;

        Web_BingResults sr = r[chosenIndex];
        // Steps toward the front until an entry is unused and meets the minimum, stopping at index
        // 0 whatever that entry holds. For example, a start at 3 with r[3] used and r[2] below the
        // minimum ends at 1 if r[1] passes.
        while (chosenIndex > 0 && (sr._Relevance < minRelevance || sr._Used))
        {
            chosenIndex--;
            sr = r[chosenIndex];
        }

        // Then steps back through used entries; if every later entry is also used, the last one is
        // taken anyway.
        while (sr._Used && chosenIndex < r.Length - 1)
        {
            chosenIndex++;
            sr = r[chosenIndex];
        }
        sr._Used = true;
        Debug.Log(string.Format("Chose web search result {0} of {1} ({2} overall)\n{3} relevance={4}",
            chosenIndex + 1, r.Length, (mOffset + sr._OriginalIndex), sr.DisplayUrl, sr._Relevance));
        yield return new WaitForEndOfFrame();

        result.Result = HintResult.ResultValue.SUCCESS;
        result.Body = sr.Description;
        result.Title = sr.Title;
        result.DisplayUrl = sr.DisplayUrl;
        // Keeps the whole list so a later hint on this word can pick from it again.
        result.AllResults = r;
        RequestSecondaryActivation();
     
        WebHintPresentation.CreateInstance(result, HintType.WORD_WEB_SEARCH, OwnerWord, true, true, sr.HiddenUrl);


            result.Presentation.OverrideDisplayType = OverrideDisplayType;

        
        FridgeHintInput.HintListener.RequestTo(HintType.WORD_WEB_SEARCH, mIndexOfType);
    }
}
