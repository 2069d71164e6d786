/*
 * Fills a word's news-hint slot from a recorded ResultsCan or from a live news search, then builds
 * a NewsHintPresentation for it. BeginHint marks the slot IN_PROGRESS and starts a coroutine that,
 * after the can's delay, copies the canned BingNewsResults into the slot. The static
 * GenerateResult and CreatePresentation do the same copy without a behavior instance. For live
 * results, OnComplete scores each item by search-engine rank, keyword hits and bad words, and
 * shows only the top one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;



public class NewsSearchBehavior : HintBehavior
{
	/// <summary>
	/// One unit of relevance: a title hit or a description hit each adds it, each bad word removes
	/// it, and the engine-rank bonus spans 0 to twice it.
	/// </summary>
	static float WORD_HIT_VALUE = 1.0f;
	
	protected override void Start ()
	{
		base.Start();
	}

	public override HintType HType
	{
		get { return HintType.WORD_NEWS_HINT; }
	}

    /// <summary>
    /// Marks the slot IN_PROGRESS and serves the flow's recorded result; with none it is a FAILURE.
    /// </summary>
    public override void BeginHint(PhraseWord word, int indexOfType)
    {
        mIndexOfType = indexOfType;
        OwnerWord = word;
        HintCache.NsResult result = word.Hints.NewsResult(mIndexOfType);
        result.DisplayHType = OverrideDisplayType;
        result.Result = HintResult.ResultValue.IN_PROGRESS;
        ResultsCan can = GameStateManager.GameFlow.CurFlow.GetCannedResult(HType, word);
        if (can != null)
        {
            StartCoroutine(ProcessCannedResults(can));
            return;
        }
        result.Result = HintResult.ResultValue.FAILURE;
    }

    /// <summary>
    /// Runs as a coroutine so a canned result can arrive after ResultDelay seconds; the slot is
    /// looked up again after the wait instead of being held from BeginHint.
    /// </summary>
    IEnumerator ProcessCannedResults(ResultsCan can)
    {
        if (can.ResultDelay > 0)
        {
            yield return new WaitForSeconds(can.ResultDelay);
        }

        HintCache.NsResult result = OwnerWord.Hints.NewsResult(mIndexOfType);

        BingNewsResults sr = can.GetCannedResult() as BingNewsResults;

        Asserts.Assert(sr != null);
        result.Result = HintResult.ResultValue.SUCCESS;
        result.Body = sr.Description;
        result.Dateline = DateTime.Parse(sr.Date);
        result.DisplayUrl = sr.Url;
        result.Title = sr.Title;
        result.Source = sr.Source;
        result.XmlLookupIndex = (can.XmlLookupIndex);
        RequestSecondaryActivation();
        can.Used = true;

        NewsHintPresentation.CreateInstance(result, OwnerWord, sr.HiddenUrl);


        // Order matters: the display override is written to result.Presentation only after
        // CreateInstance has run.
        result.Presentation.OverrideDisplayType = OverrideDisplayType;

   
    }

	/// <summary>
	/// Builds a presentation from one news item with no word or slot behind it: a fresh NsResult, a
	/// null owner word, XmlLookupIndex -1 and the display type fixed to WORD_NEWS_HINT.
	/// </summary>
	public static RootHintPresentation CreatePresentation(BingNewsResults sr)
	{
        HintCache.NsResult result = new HintCache.NsResult();
         Asserts.Assert(sr != null);
         result.Result = HintResult.ResultValue.SUCCESS;
         result.Body = sr.Description;
         result.Dateline = DateTime.Parse(sr.Date);
         result.DisplayUrl = sr.Url;
         result.Title = sr.Title;
         result.Source = sr.Source;
         result.XmlLookupIndex = (-1);
       
         NewsHintPresentation.CreateInstance(result, null, sr.HiddenUrl);
         result.Presentation.OverrideDisplayType = HintType.WORD_NEWS_HINT;

         return result.Presentation;
	}

    /// <summary>
    /// Fills slot indexOfType on w from the canned news item stored under xmlLookupIndex and shows
    /// it as type h, with no delay and no secondary activation; a missing can sets FAILURE and logs
    /// an error.
    /// </summary>
    public static void GenerateResult(PhraseWord w, HintType h, HintType overrideType, int indexOfType, int xmlLookupIndex)
    {
        Asserts.Assert(xmlLookupIndex >= 0);
        HintCache.NsResult res = w.Hints.NewsResult(indexOfType);
        ResultsCan can = w.GetCannedResult(HintType.WORD_NEWS_HINT, xmlLookupIndex, true);
        if (can == null)
        {
            res.Result = HintResult.ResultValue.FAILURE;
            Debug.LogError("No News result on word \"" + w.Text + "\" with index=" + xmlLookupIndex);
            return;
        }

        BingNewsResults sr = can.GetCannedResult() as BingNewsResults;
 
        res.Result = HintResult.ResultValue.SUCCESS;
        res.Body = sr.Description;
        res.Dateline = DateTime.Parse(sr.Date);
        res.DisplayUrl = sr.Url;
        res.Title = sr.Title;
        res.Source = sr.Source;
        res.XmlLookupIndex = can.XmlLookupIndex;
        can.Used = true;

        NewsHintPresentation.CreateInstance(res, w, sr.HiddenUrl);
        res.Presentation.OverrideDisplayType = h;
    }
	
	/// <summary>
	/// An error message or an empty list sets FAILURE and puts text into the error dialog;
	/// otherwise the results are ranked and only sorted[0] is shown.
	/// </summary>
	void OnComplete(NewsResultsCollection results, System.Object userParams, string query, string errorMsg, JsonRequest req)
	{
        Asserts.Assert(PhraseObject.ActivePhrase != null);
		HintCache.NsResult res = OwnerWord.Hints.NewsResult(mIndexOfType);
		if (errorMsg != null)
		{
			ErrorDialog.instance.ErrorString = errorMsg;
			res.Result = HintResult.ResultValue.FAILURE;
           
        }
        else if (results.d.results.Length <= 0)
        {
            ErrorDialog.instance.ErrorString = "No news results";
            res.Result = HintResult.ResultValue.FAILURE;   
        }	
		else
		{
			res.Result = HintResult.ResultValue.SUCCESS;
			{
				BingNewsResults[] sorted = results.d.results;
				sorted = SortNewsResults(sorted);
                BingNewsResults sr = sorted[0];
                RequestSecondaryActivation();
                res.Result = HintResult.ResultValue.SUCCESS;
                res.Body = sr.Description;

                res.Title = sr.Title;
                res.DisplayUrl = sr.Url;
                res.Source = sr.Source;
                // A date that DateTime.Parse rejects falls back to the current time instead of
                // failing the hint.
                try
                {
                    res.Dateline = DateTime.Parse(sr.Date);
                }
                catch(Exception e)
                {
                    res.Dateline = DateTime.Now;
                }
                NewsHintPresentation.CreateInstance(res, OwnerWord, sr.HiddenUrl);


                res.Presentation.OverrideDisplayType = OverrideDisplayType;

                FridgeHintInput.HintListener.RequestTo(HintType.WORD_NEWS_HINT, mIndexOfType);
			}	
		}


	}

  
    /// <summary>
    /// Writes a Relevance into each element, sorts the same array in place with the highest first,
    /// and returns it. With 5 results the rank bonus is (1 - i/4) * 2, so i=0 gets 2.0, i=2 gets
    /// 1.0 and i=4 gets 0.0. An early position can therefore outweigh a keyword hit.
    /// </summary>
    BingNewsResults[] SortNewsResults(BingNewsResults[] r)
    {
        string lcsText = OwnerWord.SingularLowercaseText;
        for (int i = 0; i < r.Length; i++)
        {
            float engineRelevance =(i / (r.Length-1.0f));
            engineRelevance = (1.0f-engineRelevance) * WORD_HIT_VALUE * 2.0f;
            r[i].Relevance = EvaluateLinkRelevance(r[i], lcsText, engineRelevance);
        }

        Array.Sort(r, delegate(BingNewsResults x, BingNewsResults y)
        {
            return -x.Relevance.CompareTo(y.Relevance);
        });

        return r;
    }
   
    /// <summary>
    /// The base score ranges from 0 to 4. For example, a bonus of 0.5 plus a title hit gives 1.5.
    /// Two bad words in the title take it to 0.5, and the checks stop there.
    /// </summary>
    float EvaluateLinkRelevance(BingNewsResults r, string lcText, float engineRelevance)
    {
        string[] titleWords = StringUtils.StandardSplit(r.Title);
        string[] dWords = StringUtils.StandardSplit(r.Description);
        char first = lcText[0];
        bool titleHit = WordsContain(titleWords, lcText, first);
        bool descHit = WordsContain(dWords, lcText, first);
        
        float result = engineRelevance + ((titleHit)? WORD_HIT_VALUE : 0.0f) + ((descHit)? WORD_HIT_VALUE : 0.0f);

        // These will be slightly higher than others, so if any are this high, check for bad words
        if (result >= WORD_HIT_VALUE)
        {
            // Both loops stop once the score drops under WORD_HIT_VALUE, and scores already under
            // it are never checked, so bad words can push a score at most just below one unit.
            for (int i = 0; i < titleWords.Length && result >= WORD_HIT_VALUE; i++)
            {
                if (PhraseLoader.instance.BadWords.IsBad(titleWords[i]))
                {
                    result -= WORD_HIT_VALUE;
                }
            }
            for (int i = 0; i < dWords.Length && result >= WORD_HIT_VALUE; i++)
            {
                if (PhraseLoader.instance.BadWords.IsBad(dWords[i]))
                {
                    result -= WORD_HIT_VALUE;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Returns true when any word, once singularized and lowercased, equals lcText. Words whose
    /// first character differs from first are skipped before the more costly singular conversion. A
    /// word that starts with punctuation is stripped first; if nothing remains, its first character
    /// becomes a space so it cannot match.
    /// </summary>
    private bool WordsContain(string[] words, string lcText, char first)
    {
        foreach (string s in words)
        {
            char c0 = char.ToLower(s[0]);
            string w = s;
            if (char.IsPunctuation(c0))
            {
                w = StringUtils.FastStripLower(s);
                if (w.Length > 0)
                {
                    c0 = w[0];
                }
                else
                {
                    c0 = ' ';
                }
            }
            if (c0 == first)
            {
                w = PhraseWord.GetSingularLowerCase(w);
                if (w == lcText)
                {

                    return true;
                }
            }
        }
        return false;

    }


	
}
