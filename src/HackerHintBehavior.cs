using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class HackerHintBehavior : HintBehavior
{
    public HackerHintBehavior()
        : base()
    { }

    protected override void Start()
    {
        base.Start();
    }

    public override HintType HType
    {
        get
        {
            return HintType.WORD_HACKER_HINT;
        }
    }

    /// <summary>
    /// Marks the slot IN_PROGRESS and serves the flow's recorded result; with none it is a FAILURE.
    /// </summary>
    public override void BeginHint(PhraseWord word, int indexOfType)
    {
        mIndexOfType = indexOfType;
        OwnerWord = word;
        HintCache.HackResult result = word.Hints.HackerResult(mIndexOfType);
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
    /// Coroutine that waits for the can's delay before filling the cache. This lets a canned answer
    /// arrive with a delay, the way a live search would.
    /// </summary>
    private IEnumerator ProcessCannedResults(ResultsCan can)
    {
        if (can.ResultDelay > 0)
        {
            yield return new WaitForSeconds(can.ResultDelay);
        }

        HintCache.HackResult result = OwnerWord.Hints.HackerResult(mIndexOfType);

        Web_BingResults sr = can.GetCannedResult() as Web_BingResults;

        Asserts.Assert(sr != null);
        result.Result = HintResult.ResultValue.SUCCESS;
        result.Body = sr.Description;
        result.DisplayUrl = sr.DisplayUrl;
        result.Title = sr.Title;
        result.XmlLookupIndex = can.XmlLookupIndex;
        RequestSecondaryActivation();
        can.Used = true;

        // The presentation is attached to the result, so OverrideDisplayType can only be set after
        // this call.
        WebHintPresentation.CreateInstance(result, HintType.WORD_HACKER_HINT, OwnerWord, false, false, sr.HiddenUrl);
        result.Presentation.OverrideDisplayType = OverrideDisplayType;

    }

    /// <summary>
    /// Restores a hacker hint from a stored lookup index. When there is no can, the result is
    /// marked FAILURE and nothing is presented.
    /// </summary>
    public static void GenerateResult(PhraseWord w, HintType h, HintType overrideType, int indexOfType, int xmlLookupIndex)
    {
        Asserts.Assert(xmlLookupIndex >= 0);
        HintCache.HackResult result = w.Hints.HackerResult(indexOfType);
        ResultsCan can = w.GetCannedResult(HintType.WORD_HACKER_HINT, xmlLookupIndex, true);
        if (can == null)
        {
            result.Result = HintResult.ResultValue.FAILURE;
            Debug.LogError("No hacker result on word \"" + w.Text + "\" with index=" + xmlLookupIndex);
            return;
        }
        Web_BingResults sr = can.GetCannedResult() as Web_BingResults;
        result.Result = HintResult.ResultValue.SUCCESS;
        result.Body = sr.Description;
        result.DisplayUrl = sr.DisplayUrl;
        result.Title = sr.Title;
        result.XmlLookupIndex = can.XmlLookupIndex;
        can.Used = true;
        WebHintPresentation.CreateInstance(result, HintType.WORD_HACKER_HINT, w, false, false, sr.HiddenUrl);
        result.Presentation.OverrideDisplayType = h;
    }

    /// <summary>
    /// Actual hacker results aren't stored with the word, so use the hint cache
    /// and make sure to mark it on the owner word.
    /// </summary>
    /// <param name="results"></param>
    /// <param name="userParams"></param>
    /// <param name="query"></param>
    /// <param name="errorMsg"></param>
    /// <param name="req"></param>
    private void OnComplete(Web_BingShell results, object userParams, string query, string errorMsg, JsonRequest req)
    {
        HintCache.HackResult result = OwnerWord.Hints.HackerResult(mIndexOfType);
        // Error or an empty result set both end in FAILURE, and the title and body word lists are
        // cleared so no stale text is shown.
        if (errorMsg != null || results.d.results.Length == 0)
        {
            Debug.LogWarning("HandleWikiHintResults: Search for " + query + " failed");
            result.Result = HintResult.ResultValue.FAILURE;
            result.TitleWords = null;
            result.BodyWords = null;
        }
        else
        {
            //  Find the appropriate entry in the results that we found
            Web_BingResults[] rs = results.d.results;
            // A negative index means no result fits. This path also sets ParentCache, which the
            // canned paths do not.
            int rsIndex = GetBestResultIndex(rs, query);
            if (rsIndex >= 0)
            {
                Web_BingResults r = rs[rsIndex];
                result.Title = r.Title;
                result.Body = r.Description;
                result.DisplayUrl = r.DisplayUrl;
                result.Result = HintResult.ResultValue.SUCCESS;
                result.ParentCache = OwnerWord.Hints;
                RequestSecondaryActivation();
                WebHintPresentation.CreateInstance(result, HintType.WORD_HACKER_HINT, OwnerWord, false, false, r.HiddenUrl);
                result.Presentation.OverrideDisplayType = OverrideDisplayType;
                return;
            }

            Debug.LogWarning("No wikipedia results returned for " + query);
            result.Result = HintResult.ResultValue.FAILURE;
        }
    }

    /// <summary>
    /// Given a set of results, find the one that we will display to the hatter.  For now
    /// we take the first and give it to the hat.
    /// </summary>
    /// <param name="r"></param>
    /// <param name="query"></param>
    /// <returns></returns>
    private int GetBestResultIndex(Web_BingResults[] r, string query)
    {
        return 0;
    }
}
