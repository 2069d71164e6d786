/*
 * Produces common-word clues synchronously, with no request or callback. The data comes from the
 * current flow's canned result when one exists; otherwise it comes from the common-word list,
 * looked up by the word's lower-cased text or by a stored index. On success the data and a
 * presentation are stored in the word's common-result slot; with no data the slot is marked
 * FAILURE. BeginHint serves a live hint, GenerateResult rebuilds one from a recorded lookup index,
 * and CreatePresentation builds a presentation tied to no word.
 */
using System;
using UnityEngine;

public class CommonWordHintBehavior : HintBehavior
{
    public CommonWordHintBehavior() : base()
    { }

    protected override void Start()
    {
        base.Start();
    }

    public override HintType HType
    {
        get
        {
            return HintType.WORD_COMMON_HINT;
        }
    }

    /// <summary>
    /// Rather than calling a function who will call us back with results, we will
    ///   process the results right here...
    /// </summary>
    /// <param name="word"></param>
    /// <param name="indexOfType"></param>
    public override void BeginHint(PhraseWord word, int indexOfType)
    {
        mIndexOfType = indexOfType;
        CommonWordHintResult result = word.Hints.CommonResult(indexOfType);
        result.DisplayHType = OverrideDisplayType;
        result.Result = HintResult.ResultValue.IN_PROGRESS;
        ResultsCan can = GameStateManager.GameFlow.CurFlow.GetCannedResult(HType, word);
        CommonWordData data = null;
        if (can != null)
        {
            // A canned result that is not common-word data leaves data null, which ends in FAILURE
            // below.
            data = can.GetCannedResult() as CommonWordData;
            can.Used = true;
            result.XmlLookupIndex = can.XmlLookupIndex;
        }
        else
        {
            string lowerText = word.Text.ToLower();
            // The out argument writes the found list index straight into the result's
            // XmlLookupIndex.
            data = CwHintList.GetData(lowerText, out result.XmlLookupIndex);
        }
        if (data != null)
        {
            result.Result = HintResult.ResultValue.SUCCESS;
            result.CwData = data;
            result.Presentation = CommonWordPresentation.CreateInstance(result);
            result.Presentation.OverrideDisplayType = OverrideDisplayType;
            // Only BeginHint requests activation; GenerateResult leaves its rebuilt result
            // unactivated.
            RequestSecondaryActivation();
        }
        else
        {
            result.Result = HintResult.ResultValue.FAILURE;
        }
    }

    /// <summary>
    /// This process is similar to the "begin hint" except it doesn't require customization
    /// of the display.
    /// </summary>
    /// <param name="word"></param>
    /// <param name="h"></param>
    /// <param name="overrideType"></param>
    /// <param name="indexOfType"></param>
    public static void GenerateResult(PhraseWord w, HintType h, HintType overrideType, int indexOfType, int xmlLookupIndex)
    {
        Asserts.Assert(xmlLookupIndex >= 0);
        CommonWordHintResult result = w.Hints.CommonResult(indexOfType);
        result.DisplayHType = h;
        result.Result = HintResult.ResultValue.IN_PROGRESS;
        // Sources are tried in priority order: the word's canned entry at the recorded index, then
        // the list entry at that index, then a fresh lookup by the word's lower-cased text.
        ResultsCan can = w.GetCannedResult(HintType.WORD_COMMON_HINT, xmlLookupIndex, true);
        CommonWordData data = null;
        if (can != null)
        {
            data = can.GetCannedResult() as CommonWordData;
            can.Used = true;
            result.XmlLookupIndex = can.XmlLookupIndex;
        }
        else
        {
            data = CwHintList.GetDataAt(xmlLookupIndex);
            if (data == null)
            {
                Debug.LogError("Cannot get data at " + xmlLookupIndex + ". Resorting to normal lookup.");
                string lowerText = w.Text.ToLower();
                // This fallback overwrites XmlLookupIndex with whatever index the text lookup
                // finds, so the stored index may change.
                data = CwHintList.GetData(lowerText, out result.XmlLookupIndex);
            }
            else
            {
                result.XmlLookupIndex = xmlLookupIndex;
            }
        }
        if (data != null)
        {
            result.Result = HintResult.ResultValue.SUCCESS;
            result.CwData = data;
            result.Presentation = CommonWordPresentation.CreateInstance(result);
            result.Presentation.OverrideDisplayType = h;
        }
        else
        {
            result.Result = HintResult.ResultValue.FAILURE;
        }
    }

    /// <summary>
    /// This is made available for generating results external from the hint manager.
    /// </summary>
    /// <param name="data"></param>
    public static RootHintPresentation CreatePresentation(CommonWordData data)
    {
        // Builds a standalone result outside any word's cache, with slot index 0 and marked as not
        // yet shown. It is reachable only through the returned presentation.
        CommonWordHintResult result = new CommonWordHintResult();
        result.DisplayHType = HintType.WORD_COMMON_HINT;
        result.IndexOfType = 0;
        result.HasBeenShown = false;
        result.PlayErrorSound = false;
        result.Result = HintResult.ResultValue.SUCCESS;
        result.CwData = data;
        result.Presentation = CommonWordPresentation.CreateInstance(result);
        result.Presentation.OverrideDisplayType = result.DisplayHType;
        return result.Presentation;
    }
}
