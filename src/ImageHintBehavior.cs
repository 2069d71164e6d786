/*
 * Produces image clues for a word and writes the outcome into the word's image-search slot for
 * this behavior's index. The source is a flow's canned result, another image result already on the
 * word, or a fresh medium-size image search. Canned entries that carry only an image URL are
 * turned into a one-item search shell and downloaded. Every download path ends in OnImageLoaded,
 * which fills the slot, swaps in a cat picture or an error notice on a failed download, and builds
 * the presentation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class handles image results from bing.
/// </summary>
public class ImageHintBehavior : HintBehavior
{
    public ImageHintBehavior() : base()
    { }

    protected override void Start()
    {
        base.Start();
    }

    public override HintType HType
    {
        get
        {
            return HintType.WORD_IMAGE_SEARCH;
        }
    }

    public override void BeginHint(PhraseWord word, int indexOfType)
    {
        mIndexOfType = indexOfType;
        HintCache.ISResult result = word.Hints.ImageSearchResult(indexOfType);
        result.DisplayHType = OverrideDisplayType;
        // A slot that already holds an image is left as is, so a repeated call makes no new
        // request.
        if (result.Image == null)
        {
            result.Result = HintResult.ResultValue.IN_PROGRESS;
            // Sources are tried in order: the canned result for the current flow, then reuse of
            // another image result on the word, then a new search. Each earlier source returns
            // before the next one is tried.
            ResultsCan can = GameStateManager.GameFlow.CurFlow.GetCannedResult(HType, word);
            if (can != null)
            {
                StartCoroutine(ProcessCannedResults(can));
                return;
            }
            // CheckForExistingResults and the canned coroutine read OwnerWord, which this method
            // does not set, so it must be assigned before BeginHint is called.
            if (CheckForExistingResults())
            {
                return;
            }

            // OnImageLoaded receives the downloaded image and fills the slot at mIndexOfType.
            HintFactory.instance.MakeImageSearch(word, gameObject, word.SearchTerms, 0, 15,
                OnImgSearchCompleted, this.OnImageLoaded, null, BingImageFilter.SIZE_MED);
        }
    }

    /// <summary>
    /// This is made available for generating results external from the hint manager.
    /// </summary>
    /// <param name="data"></param>
    public static RootHintPresentation CreatePresentation(JsonBingImageSearch data)
    {
        // The result is a fresh object not held by any word's cache, so nothing here activates it
        // or records it against a word.
        HintCache.ISResult result = new HintCache.ISResult();
        result.Result = HintResult.ResultValue.SUCCESS;
        result.Image = data.SourceImage.Image;
        result.DisplayUrl = data.SourceImage.DisplayUrl;
        result.Title = data.SourceImage.Title;
        result.XmlLookupIndex = -1;
        ImageHintPresentation.CreateInstance(result, null, null);
        result.Presentation.OverrideDisplayType = HintType.WORD_IMAGE_SEARCH;
        return result.Presentation;
    }

    /// <summary>
    /// This function processes the results like a callback.  The structure of the hint results
    /// needs to follow on an EXACT CIRCUIT, BRAIN!
    /// </summary>
    /// <param name="can"></param>
    private IEnumerator ProcessCannedResults(ResultsCan can)
    {
        // A positive delay postpones the result by that many seconds; otherwise the coroutine
        // completes at once inside StartCoroutine.
        if (can.ResultDelay > 0)
        {
            yield return new WaitForSeconds(can.ResultDelay);
        }

        HintCache.ISResult result = OwnerWord.Hints.ImageSearchResult(mIndexOfType);
        // A canned result is either a finished search result, which fills the slot right away, or
        // image-clue data holding only a URL, which still has to be downloaded.
        JsonBingImageSearch sr = can.GetCannedResult() as JsonBingImageSearch;
        if (sr != null)
        {
            Asserts.Assert(sr != null);
            result.Result = HintResult.ResultValue.SUCCESS;
            result.Image = sr.SourceImage.Image;
            result.DisplayUrl = sr.SourceImage.DisplayUrl;
            result.Title = sr.SourceImage.Title;
            result.XmlLookupIndex = can.XmlLookupIndex;

            RequestSecondaryActivation();
            can.Used = true;
            ImageHintPresentation.CreateInstance(result, null, null);
            result.Presentation.OverrideDisplayType = OverrideDisplayType;
        }
        else
        {
            ImageClueXml icx = can.GetCannedResult() as ImageClueXml;
            if (icx != null)
            {
                // Wraps the single URL as a one-element search shell so it goes through the same
                // download path as a search hit.
                Image_BingShell img = new Image_BingShell();
                img.d = new Image_BingResultsData();
                img.d.results = new Image_BingResults[1];
                img.d.results[0] = new Image_BingResults();
                img.d.results[0].Width = icx.img_width;
                img.d.results[0].Height = icx.img_height;
                img.d.results[0].DisplayUrl = icx.url;
                img.d.results[0].MediaUrl = icx.url;
                img.d.results[0].HiddenUrl = icx.HiddenUrl;
                result.XmlLookupIndex = can.XmlLookupIndex;
                result.HiddenUrl = icx.HiddenUrl;
                can.Used = true;
                // The content type comes from the URL's last three characters, widened to four for
                // jpeg: "a/b.png" gives "png", while "a/b.jpeg" first gives "peg" and then "jpeg".
                string ext = icx.url.Substring(icx.url.Length - 3, 3);
                if (ext == "peg")
                {
                    // blah.jpeg
                    ext = icx.url.Substring(icx.url.Length - 4, 4);
                }
                img.d.results[0].ContentType = JsonBingImageSearch.PREFIX + ext;
                img.d.results[0].Title = "Image";
                img.d.results[0].Used = false;

                HintFactory.instance.MakeImageSearch(OwnerWord, gameObject, img, this.OnImgSearchCompleted, this.OnImageLoaded, null);
            }
        }

    }

    /// <summary>
    /// This method returns synchronously, but requires a game object in the scene to start
    /// background operations
    /// </summary>
    /// <param name="img"></param>
    /// <returns></returns>
    public static void PerformImageDownload(Image_BingShell img, PhraseWord ownerWord, HintType displayType, int indexOfType)
    {
        // A new game object parented under HintFactory gives the download a component to run on,
        // since the static caller has none. Its fields are set directly in place of BeginHint.
        GameObject go = new GameObject();
        go.transform.parent = HintFactory.instance.transform;
        ImageHintBehavior comp = go.AddComponent<ImageHintBehavior>();
        comp.OwnerWord = ownerWord;
        comp.DisplayType = displayType;
        comp.OverrideType = HintType.WORD_IMAGE_SEARCH;
        comp.mIndexOfType = indexOfType;

        HintFactory.instance.MakeImageSearch(comp.OwnerWord, comp.gameObject, img, comp.OnImgSearchCompleted, comp.OnImageLoaded, null);
        return;
    }

    /// <summary>
    /// Rebuilds a recorded image clue from its canned lookup index without downloading. The slot is
    /// left IN_PROGRESS with its URLs set, and the prepared one-item shell is parked in
    /// AbeyantResult along with its slot index.
    /// </summary>
    public static void GenerateResult(PhraseWord w, HintType h, HintType overrideType, int indexOfType, int xmlLookupIndex)
    {
        Asserts.Assert(xmlLookupIndex >= 0);
        HintCache.ISResult result = w.Hints.ImageSearchResult(indexOfType);
        ResultsCan can = w.GetCannedResult(HintType.WORD_IMAGE_SEARCH, xmlLookupIndex, true);
        if (can == null)
        {
            result.Result = HintResult.ResultValue.FAILURE;
            Debug.LogError("No image result on word \"" + w.Text + "\" with index=" + xmlLookupIndex);
            return;
        }
        ImageClueXml icx = can.GetCannedResult() as ImageClueXml;
        result.Result = HintResult.ResultValue.IN_PROGRESS;
        result.DisplayUrl = icx.url;
        result.XmlLookupIndex = can.XmlLookupIndex;
        result.HiddenUrl = icx.HiddenUrl;
        result.DisplayHType = h;
        can.Used = true;
        Image_BingShell img = new Image_BingShell();
        img.d = new Image_BingResultsData();
        img.d.results = new Image_BingResults[1];
        img.d.results[0] = new Image_BingResults();
        img.d.results[0].Width = icx.img_width;
        img.d.results[0].Height = icx.img_height;
        img.d.results[0].DisplayUrl = icx.url;
        img.d.results[0].MediaUrl = icx.url;
        result.XmlLookupIndex = can.XmlLookupIndex;
        can.Used = true;
        string ext = icx.url.Substring(icx.url.Length - 3, 3);
        if (ext == "peg")
        {
            // blah.jpeg
            ext = icx.url.Substring(icx.url.Length - 4, 4);
        }
        img.d.results[0].ContentType = JsonBingImageSearch.PREFIX + ext;
        img.d.results[0].Title = "Image";
        img.d.results[0].Used = false;

        result.AbeyantResult = img;
        result.AbeyantIndexOfType = indexOfType;
    }

    /// <summary>
    /// Make sure this word doesn't already have images from ANOTHER image search
    /// that COINCIDENTALLY share the same search terms.
    /// </summary>
    public bool CheckForExistingResults()
    {
        // Reuses the first successful image result of this type on the word that still has unused
        // images, so words sharing search terms do not trigger a second search. Returns true once
        // that download has started.
        HintResult[] existingResults = OwnerWord.AllResultsOfType(HType);
        foreach (HintResult c in existingResults)
        {
            HintCache.ISResult aRes = c as HintCache.ISResult;
            if (aRes != null)
            {
                if (aRes.HasUnusedImages && aRes.Result == HintResult.ResultValue.SUCCESS)
                {
                    StartCoroutine(DownloadExistingResult(aRes.SearchResults));
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// This must occur at least one frame after being instantiated.  If attempting to use
    /// any sort of HintFactory that was there to support the results found in another word,
    /// it must construct a new object "manager behavior" or something like that that provides
    /// a pretend game object parent.
    /// </summary>
    /// <param name="r"></param>
    /// <returns></returns>
    private IEnumerator DownloadExistingResult(Image_BingShell r)
    {
        // Waiting for the end of the frame gives the new object one frame before HintFactory is
        // asked to use it, as the summary requires.
        yield return new WaitForEndOfFrame();
        Debug.Log("Existing Results with search terms: " + OwnerWord.SearchTerms);
        HintFactory.instance.MakeImageSearch(OwnerWord, gameObject, r, OnImgSearchCompleted, this.OnImageLoaded, null);
    }

    public void OnImageLoaded(JsonBingImageSearch search, object p, string error)
    {
        // With no owner word there is no hint cache to write into.
        if (OwnerWord == null)
        {
            Debug.LogError("Unable to process results with null owner word");
            return;
        }
        if (error == null)
        {
            HintCache holder = OwnerWord.Hints;
            HintCache.ISResult result = holder.ImageSearchResult(mIndexOfType);
            result.Result = HintResult.ResultValue.SUCCESS;
            // The slot counts as a success even when the download itself failed; that case is
            // handled below by substituting or flagging the image.
            RequestSecondaryActivation();

            //
            // Here we have to check whether the image works, because occasionally the search
            // returns a result faster than the url can be fetched
            //

            if (search.SourceImage != null)
            {
                // A full source image is preferred; the thumbnail is used only when no source
                // image came back, and with neither the image fields keep their earlier values.
                result.Image = search.SourceImage.Image;
                result.DisplayUrl = search.SourceImage.DisplayUrl;
                result.Title = search.SourceImage.Title;
            }
            else if (search.ThumbnailImage != null)
            {
                result.Image = search.ThumbnailImage.Image;
                result.DisplayUrl = search.ThumbnailImage.DisplayUrl;
                result.Title = search.ThumbnailImage.Title;
            }

            bool showedDownloadError = false;
            if (search.HadInternetError)
            {
                // The cat substitute applies when the story word's over_search text contains "cat"
                // in any case, e.g. "Cats", or when the slot is displayed as a type other than its
                // own.
                bool catBool = false;
                if (OwnerWord.StoryWord != null)
                {
                    string cat = OwnerWord.StoryWord.over_search;
                    if (cat != null)
                    {
                        if (cat.ToLower().Contains("cat"))
                        {
                            catBool = true;
                        }
                    }
                }
                if (catBool || result.DisplayHType != result.HType)
                {
                    result.Image = ChapterManager.instance.Cats.GetPicture();
                    result.DisplayUrl = "The Black Hat's cat collection";
                    result.HiddenUrl = "The Black Hat's cat collection";
                    // Clearing the error string keeps the substitute from being shown as an error,
                    // and PreventUrl below is then not set for it.
                    search.ErrorString = null;
                }
                else
                {
                    // Only the plain download-failure case plays the error sound and, for a clue
                    // bought with clue power, refunds its cost on activation.
                    showedDownloadError = true;
                    result.PlayErrorSound = search.HadInternetError;
                    result.DisplayUrl = "Unable to download image";
                    result.HiddenUrl = "Unable to download image";
                }
            }
            // HiddenUrl and ErrorString are passed as the failure handling above left them, so a
            // substitute or error label replaces the image's own hidden URL.
            ImageHintPresentation presentation = ImageHintPresentation.CreateInstance(result, result.HiddenUrl, search.ErrorString);
            result.Presentation.OverrideDisplayType = OverrideDisplayType;
            if (search.HadInternetError)
            {
                if (search.ErrorString != null)
                {
                    presentation.PreventUrl = true;
                }
                if (showedDownloadError && PaidFor)
                {
                    presentation.ActivationFunc = presentation.AddCluePowerCost;
                }
            }
        }
        else
        {
            Debug.LogWarning("AttachImageResults: Search for " + search.Query + " failed.\n" + error);
            HintCache holder = OwnerWord.Hints;
            HintCache.ISResult result = holder.ImageSearchResult(mIndexOfType);
            result.Result = HintResult.ResultValue.FAILURE;
            result.Image = null;
        }
    }

    public void OnImgSearchCompleted(JsonBingImageSearch search, object p, string error)
    {

    }
}
