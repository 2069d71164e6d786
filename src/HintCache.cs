/*
 * Keeps one word's list of hint results and the logic to find, create, count, activate and step
 * through them. Each nested result class reports a fixed HintType. The typed getters
 * (ImageSearchResult, WikiResult and so on) look up an entry by type and ordinal, or else create
 * one and register it through AddHintResult so its ParentCache points back here. Activation is a
 * flag on each entry: every Activate overload first clears all flags and then sets at most one.
 * The prompt and phrase web-search lookups are answered from PhraseObject.ActivePhrase rather than
 * from Results.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine; // for Debug.logError/logWarning

public class HintCache
{
    /// <summary>
    /// Image-search slot. SearchResults holds the fetched image list. AbeyantResult and
    /// AbeyantIndexOfType hold one deferred download that ClearAbeyance starts later; -1 means no
    /// pending index.
    /// </summary>
    public class ISResult : HintResult
    {
        public Image_BingShell      SearchResults;
        public string               HiddenUrl;
        public Image_BingShell      AbeyantResult;
        public Texture2D            Image;
        public int                  AbeyantIndexOfType      = -1;

        public ISResult( ) { }

        /// <summary>
        /// True when at least one fetched image is both unused and of a content type accepted under
        /// JsonBingImageSearch.PREFIX; false when there are no search results.
        /// </summary>
        public bool HasUnusedImages
        {
            get
            {
                if ( SearchResults == null )
                {
                    return false;
                }
                else
                {
                    string prefix = JsonBingImageSearch.PREFIX;
                    foreach ( Image_BingResults r in SearchResults.d.results )
                    {
                        if ( r.Used == false && r.IsValidContentType( prefix ) == true )
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Starts the pending download for this cache's owner word, using this result's display
        /// type and the stored ordinal. It then clears the pending fields, so a second call does
        /// nothing.
        /// </summary>
        public override void ClearAbeyance( )
        {
            if ( AbeyantResult != null )
            {
                ImageHintBehavior.PerformImageDownload( AbeyantResult, ParentCache.OwnerWord, DisplayHType, AbeyantIndexOfType );
                AbeyantResult = null;
                AbeyantIndexOfType = -1;
            }
        }

        public override HintType HType { get { return HintType.WORD_IMAGE_SEARCH; } }
    }

    public class WSResult : WebHintResult
    {
        public WSResult( ) { }

        public override HintType HType { get { return HintType.WORD_WIKI_SEARCH; } }
    }

    public class HackResult : WebHintResult
    {
        public HackResult( ) { }

        public override HintType HType
        {
            get { return HintType.WORD_HACKER_HINT; }
        }
    }

    /// <summary>
    /// Twitter slot. HasUnusedTweets is false when Tweets is null and true as soon as one tweet has
    /// Used unset.
    /// </summary>
    public class TwtResult : HintResult
    {
        public Tweet[]  Tweets;

        public TwtResult( ) { }

        public bool HasUnusedTweets
        {
            get
            {
                if (Tweets == null)
                {
                    return false;
                }
                foreach (Tweet t in Tweets)
                {
                    if (t.Used == false)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public override HintType HType { get { return HintType.WORD_TWITTER_SEARCH; } }
    }

    public class WwwSearchResult : WebHintResult
    {
        public WwwSearchResult( ) { }

        public override HintType HType { get { return HintType.WORD_WEB_SEARCH; } }
    }

    public class NsResult : WebHintResult
    {
        public string Source;
        public System.DateTime Dateline;

        public NsResult( ) { }
        
        public override HintType HType { get { return HintType.WORD_NEWS_HINT; } }
    }

    /// <summary>
    /// Per-type running count used by CountResult while replaying purchased clues. Because this is
    /// a struct, an entry read from a List is a copy, so any update must write a new value back
    /// into the list.
    /// </summary>
    private struct TypeCounter
    {
        public HintType     T;
        public int          Count;
    }

    /// <summary>
    /// Word this cache belongs to. ISResult downloads reach it through ParentCache.OwnerWord, and
    /// warning text uses it.
    /// </summary>
    protected PhraseWord                mOwnerWord;
    /// <summary>
    /// Order matters here. The index-returning members report positions in this list, and
    /// NextResult and PrevResult step through it cyclically.
    /// </summary>
    public List <HintResult> Results = new List<HintResult>();

    public HintCache(PhraseWord owner)
    {
        mOwnerWord          = owner;
    }

    /// <summary>
    /// Returns the ImageSearchResult corresponding to the indexOfType specified.
    /// If this index is new, creates a new ISResult and returns it.
    /// </summary>
    public ISResult ImageSearchResult( int indexOfType )
    {
        // Existance check
        foreach ( HintResult hr in Results )
        {
            // Matches on both the real type and the ordinal, so image slot 0 and image slot 1 are
            // separate entries.
            if ( hr.HType == HintType.WORD_IMAGE_SEARCH && hr.IndexOfType == indexOfType )
            {
                return hr as ISResult;
            }
        }

        // New result creation
        ISResult iRes = new ISResult( );
        // Registering sets ParentCache, which ClearAbeyance later needs in order to reach the
        // owner word.
        iRes.IndexOfType = indexOfType;
        AddHintResult( iRes );

        return iRes;
    }

    /// <summary>
    /// Returns the WikiSearchResult corresponding to the indexOfType specified.
    /// If this index is new, creates a new WSResult and returns it.
    /// </summary>
    public WSResult WikiResult( int indexOfType )
    {
        
        // Same find-or-create pattern as ImageSearchResult. A lookup with a new ordinal grows
        // Results by one entry.
        foreach ( HintResult hr in Results )
        {
            if ( hr.HType == HintType.WORD_WIKI_SEARCH && hr.IndexOfType == indexOfType)
            {
                return hr as WSResult;
            }
        }

        WSResult  iRes = new WSResult ( );
        iRes.IndexOfType = indexOfType;
        AddHintResult( iRes );

        return iRes;
    }

    /// <summary>
    /// Find-or-create for the hacker hint slot with the given ordinal; the new slot is appended to
    /// Results when none exists.
    /// </summary>
    public HackResult HackerResult(int indexOfType)
    {

        foreach (HintResult hr in Results)
        {
            if (hr.HType == HintType.WORD_HACKER_HINT && hr.IndexOfType == indexOfType)
            {
                return hr as HackResult;
            }
        }

        HackResult iRes = new HackResult();
        iRes.IndexOfType = indexOfType;
        AddHintResult(iRes);

        return iRes;
    }

    /// <summary>
    /// Returns the TwitterSearchResult corresponding to the indexOfType specified.
    /// If this index is new, creates a new TwtResult and returns it.
    /// </summary>
    public TwtResult TwitterResult( int indexOfType)
    {        
        foreach ( HintResult hr in Results )
        {
            if ( hr.HType == HintType.WORD_TWITTER_SEARCH && hr.IndexOfType == indexOfType)
            {
                return hr as TwtResult;
            }
        }

        TwtResult iRes = new TwtResult();
        iRes.IndexOfType = indexOfType;
        AddHintResult( iRes );

        return iRes;
    }

    /// <summary>
    /// Returns the CommonWordHintResult corresponding to the indexOfType specified.
    /// If this index is new, creates a new CommonWordHintResult and returns it.
    /// </summary>
    public CommonWordHintResult CommonResult( int indexOfType)
    {        
        foreach ( HintResult hr in Results )
        {
            if ( hr.HType == HintType.WORD_COMMON_HINT && hr.IndexOfType == indexOfType)
            {
                return hr as CommonWordHintResult;
            }
        }

        CommonWordHintResult iRes = new CommonWordHintResult();
        iRes.IndexOfType = indexOfType;
        AddHintResult( iRes );

        return iRes;
    }

    /// <summary>
    /// Returns the WwwSearchResult corresponding to the indexOfType specified.
    /// If this index is new, creates a new WwwSearchResult and returns it.
    /// </summary>
    public WwwSearchResult WebResult( int indexOfType )
    {
        foreach ( HintResult hr in Results )
        {
            if ( hr.HType == HintType.WORD_WEB_SEARCH && hr.IndexOfType == indexOfType )
                return hr as WwwSearchResult;
        }

        WwwSearchResult iRes = new WwwSearchResult( );
        iRes.IndexOfType = indexOfType;
        AddHintResult( iRes );

        return iRes;
    }

    /// <summary>
    /// Returns the NewsSearchResult corresponding to the indexOfType specified.
    /// If this index is new, creates a new NsResult and returns it.
    /// </summary>
    public NsResult NewsResult( int indexOfType )
    {
        foreach ( HintResult hr in Results )
        {
            if ( hr.HType == HintType.WORD_NEWS_HINT && hr.IndexOfType == indexOfType )
                return hr as NsResult;
        }

        NsResult iRes = new NsResult( );
        iRes.IndexOfType = indexOfType;
        AddHintResult( iRes );

        return iRes;
    }

    public int HintCount
    {
        get { return Results.Count; }
    }

    /// <summary>
    /// Counts every entry whose real type is not PROMPT, whatever its state, so uninitialized slots
    /// created by the getters are included.
    /// </summary>
    public int NonPromptCount
    {
        get
        {
            int ret = 0;
            for ( int i = 0; i < Results.Count; i++ )
            {
                // Don't count active prompt as result
                //
                if ( Results[i].HType == HintType.PROMPT )
                {
                    continue;
                }
                ret++;
            }
            return ret;
        }
    }

    /// <summary>
    /// Counts entries whose real type HintTypeUtils treats as phrase-level; DisplayHType plays no
    /// part.
    /// </summary>
    public int PhraseHintCount
    {
        get
        {
            int ct = 0;
            foreach ( HintResult hr in Results )
            {
                if ( HintTypeUtils.IsPhraseHintType( hr.HType ) )
                {
                    ct++;
                }
            }
            return ct;
        }
    }

    /// <summary>
    /// Counts entries whose real type HintTypeUtils treats as word-level, including slots that are
    /// still UNINITIALIZED.
    /// </summary>
    public int WordHintCount
    {
        get
        {
            int ct = 0;
            foreach ( HintResult hr in Results )
            {
                if ( HintTypeUtils.IsWordHintType( hr.HType ) )
                {
                    ct++;
                }
            }
            return ct;
        }
    }

    /// <summary>
    /// Counts by real type, so results shown under another display type are still counted under
    /// their own type.
    /// </summary>
    public int HintsOfType( HintType ht )
    {
        int n = 0;
        foreach ( HintResult hr in Results )
        {
            if ( hr.HType == ht )
            {
                n++;
            }
        }

        return n;
    }

    /// <summary>
    /// Only path in this class that sets ParentCache. It makes no duplicate check, which is why
    /// each typed getter searches before calling it.
    /// </summary>
    protected void AddHintResult( HintResult hr )
    {
        hr.ParentCache = this;
        Results.Add( hr );
    }

    /// <summary>
    /// Empties the list but leaves the ParentCache references of the removed results as they were.
    /// </summary>
    public void ClearCache( )
    {
        Results.Clear( );
    }

    /// <summary>
    /// Adds an externally built phrase-level result. It refuses null, non-phrase types and a second
    /// result of the same real type, and logs a warning for the latter two. Unlike AddHintResult,
    /// it does not set ParentCache.
    /// </summary>
    public bool AttachHintResult( HintResult hr )
    {
        if ( hr == null )
        {
            return false;
        }

        HintType ht = hr.HType;

        if ( HintTypeUtils.IsPhraseHintType( ht ) == false )
        {
            Debug.LogWarning( string.Format( "PhraseWord AttachHintResult not intended to attach non-phrase type hints of type {0}", ht ) );
            return false;
        }

        foreach ( HintResult existing in Results )
        {
            if ( existing.HType == ht )
            {
                Debug.LogWarning( string.Format( "{0} already posseses result of type {1}", mOwnerWord.Text, ht ) );
                return false;
            }
        }
        
        Results.Add( hr );
        return true;
    }

    /// <summary>
    /// The getter skips a PROMPT entry even if it is flagged, and falls back through
    /// GetExistingResult to the active phrase's prompt clue, which can be null. The setter goes
    /// through ActivateHintResult, so assigning a phrase-level result only clears every flag.
    /// </summary>
    public HintResult ActiveResult
    {
        get
        {
            foreach ( HintResult hr in Results )
            {
                if ( hr.isActiveHint && hr.HType != HintType.PROMPT )
                {
                    return hr;
                }
            }
            return GetExistingResult( HintType.PROMPT, 0 );
        }

        set
        {
            ActivateHintResult( value );
        }
    }

    /// <summary>
    /// Null when ActiveResult is null, for example when nothing is flagged and there is no active
    /// phrase.
    /// </summary>
    public RootHintPresentation ActivePreso
    {
        get
        {
            HintResult hr = ActiveResult;
            return hr == null ? null : hr.Presentation;
        }
    }

    /// <summary>
    /// Falls back to NONE when there is no active result; otherwise reports the display type rather
    /// than the real type.
    /// </summary>
    public HintType ActiveDisplayHintType
    {
        get
        {
            HintResult hr = ActiveResult;
            return hr == null ? HintType.NONE : hr.DisplayHType;
        }
    }

    /// <summary>
    /// Falls back to 0, a valid ordinal, when there is no active result.
    /// </summary>
    public int ActiveDisplayIndexOfType
    {
        get
        {
            HintResult hr = ActiveResult;
            return hr == null ? 0 : hr.IndexOfType;
        }
    }

    /// <summary>
    /// Position of the first PROMPT entry in Results, or -1 when the prompt is not stored in this
    /// cache.
    /// </summary>
    public int     PromptHintIndex
    {
        get
        {
            for ( int i = 0; i < Results.Count; i++ )
            {
                if ( Results[i].HType == HintType.PROMPT )
                {
                    return i;
                }
            }
            return -1;
        }
    }

    /// <summary>
    /// Unlike ActiveResult, this counts a flagged PROMPT entry. With nothing flagged it falls back
    /// to the prompt's position, so it is -1 only when neither exists.
    /// </summary>
    public int ActiveResultIndex
    {
        get
        {
            int i = 0;
            foreach ( HintResult hr in Results )
            {
                if ( hr.isActiveHint )
                {
                    return i;
                }
                i++;
            }
            return PromptHintIndex;
        }
    }

    /// <summary>
    /// Steps forward cyclically from the active index and returns the first in-use entry. It
    /// returns null if the list is empty, if there is no active or prompt position, or if no entry
    /// is in use.
    /// </summary>
    public HintResult NextResult
    {
        get
        {
            if ( Results.Count < 1 )
            {
                return null;
            }

            int activeRes = ActiveResultIndex;
            if ( activeRes < 0 )
            {
                return null;
            }
            for ( int i = 0; i < Results.Count; i++ )
            {
                // Example: with 4 results and active index 2, the loop probes 3, 0, 1 and finally
                // 2 itself. The active entry is therefore returned when nothing else is in use.
                int newIndex = ( activeRes + 1 ) + i;
                
                HintResult ret = Results[newIndex % Results.Count];
                if ( ret != null && ret.inUse )
                {
                    return ret;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Mirror of NextResult, stepping backwards cyclically from the active index to the first
    /// in-use entry.
    /// </summary>
    public HintResult PrevResult
    {
        get
        {
            if ( Results.Count < 1 )
            {
                return null;
            }

            int activeRes = ActiveResultIndex;
            if ( activeRes < 0 )
            {
                return null;
            }
            for ( int i = 0; i < Results.Count; i++ )
            {
                // Example: with 4 results and active index 1, the loop probes 0, then -1 wrapped
                // to 3, then 2, then 1. Adding Count once is enough because the offset never
                // exceeds Count and the active index is at least 0.
                int newIndex = ( activeRes - ( i + 1 ) );
                // Properly accout for - modulo op
                if ( newIndex < 0 )
                {
                    newIndex = Results.Count + newIndex;
                }

                HintResult ret = Results[newIndex % Results.Count];
                if ( ret != null && ret.inUse )
                {
                    return ret;
                }
            }
            return null;
        }
    }

    public void DeactivateAllHints( )
    {
        foreach ( HintResult hr in Results )
        {
            hr.isActiveHint = false;
        }
    }

    /// <summary>
    /// Clears every flag, then flags the first entry that matches the real type and ordinal and
    /// whose Result is SUCCESS. For a phrase-level type nothing is flagged, so the call only
    /// deactivates.
    /// </summary>
    public void ActivateHintResult( HintType hType, int indexOfType )
    {
        DeactivateAllHints( );
        if ( HintTypeUtils.IsPhraseHintType( hType ) == false )
        {
            foreach ( HintResult hr in Results )
            {
                if ( ( hr.HType == hType ) && ( hr.IndexOfType == indexOfType ) &&
                    ( hr.Result == HintResult.ResultValue.SUCCESS ) )
                {
                    hr.isActiveHint = true;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Matches by reference rather than by type. If the result is phrase-level or is not in
    /// Results, every flag stays cleared.
    /// </summary>
    public void ActivateHintResult( HintResult hr )
    {
        DeactivateAllHints( );
        if ( HintTypeUtils.IsPhraseHintType( hr.HType ) == false )
        {
            foreach ( HintResult h in Results )
            {
                if ( h == hr )
                {
                    h.isActiveHint = true;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Flags the first entry whose Presentation is the given one by reference. There is no
    /// phrase-type check, and a null argument flags the first entry that has no presentation.
    /// </summary>
    public void ActivateHintResult(RootHintPresentation preso )
    {
        DeactivateAllHints( );
        foreach ( HintResult hr in Results )
        {
            if ( hr.Presentation == preso )
            {
                hr.isActiveHint = true;
                break;
            }
        }
    }

    /// <summary>
    /// Reverse lookup from a presentation to its result by reference; null when no entry holds it.
    /// </summary>
    public HintResult AssociatedHintResult( RootHintPresentation preso )
    {
        foreach ( HintResult hr in Results )
        {
            if ( hr.Presentation == preso )
            {
                return hr;
            }
        }
        return null;
    }

    public PhraseWord OwnerWord 
    {
        get { return mOwnerWord; }
    }

    //
    //  Will return the first hint of this type (even if it's not present).
    //  Use with care...
    //
    public int ResultIndex( HintType type, int indexOfType )
    {
        int   i         = 0;

        foreach ( HintResult r in Results )
        {
            // Compares DisplayHType rather than HType, so a result shown under an overridden type
            // is found under that display type and not under its own type.
            if ( r.DisplayHType == type &&
                    r.IndexOfType == indexOfType )
            {
                return i;
            }
            ++i;
        }
        return -1;
    }

    /// <summary>
    /// Lowest position whose display type matches, regardless of ordinal or state; -1 when there is
    /// none.
    /// </summary>
    public int FirstResultIndex( HintType type )
    {
        int     i           = 0;

        foreach ( HintResult r in Results )
        {
            if ( r.DisplayHType == type )
            {
                return i;
            }
            ++i;
        }

        return -1;
    }

    public bool HasResult( HintType type, int indexOfType )
    {
        return ResultIndex( type, indexOfType ) >= 0;
    }

    /// <summary>
    /// Counterpart of ResultIndex that compares the real HType, so an overridden display type does
    /// not affect it.
    /// </summary>
    public int TrueResultIndex( HintType type, int indexOfType )
    {
        int   i = 0;

        foreach ( HintResult r in Results )
        {
            if ( r.HType == type &&
                    r.IndexOfType == indexOfType )
            {
                return i;
            }
            ++i;
        }
        return -1;
    }

    public bool HasTrueResult( HintType type, int indexOfType )
    {
        return TrueResultIndex( type, indexOfType ) >= 0;
    }

    /// <summary>
    /// Never creates an entry. Word-level types resolve through FirstResultIndex, so they match on
    /// display type. PROMPT and PHRASE_WEB_SEARCH come from the active phrase and are null without
    /// one. Any other type gives null.
    /// </summary>
    public HintResult GetFirstExistingResult( HintType type )
    {
        int index = -1;
        switch ( type )
        {
            case HintType.WORD_WEB_SEARCH:
            case HintType.WORD_IMAGE_SEARCH:
            case HintType.WORD_WIKI_SEARCH:
            case HintType.WORD_TWITTER_SEARCH:
            case HintType.WORD_COMMON_HINT:
            case HintType.WORD_NEWS_HINT:
            case HintType.WORD_HACKER_HINT:
                index = FirstResultIndex( type );
                return index >= 0 ? Results[index] : null;

            case HintType.PROMPT:
                return PhraseObject.ActivePhrase == null ? null : PhraseObject.ActivePhrase.PromptClue;

            case HintType.PHRASE_WEB_SEARCH:
                // This is most likely meaningless, but here for completeness
                return PhraseObject.ActivePhrase == null ? null : PhraseObject.ActivePhrase.Hint;
        }

        return null;
    }

    /// <summary>
    /// Returns the first non-prompt entry that has left UNINITIALIZED, or else the active phrase's
    /// prompt clue.
    /// </summary>
    public HintResult GetFirstNonPromptResult( )
    {
        int index = 0;
        foreach ( HintResult hr in Results )
        {
            if ( hr.HType != HintType.PROMPT && hr.inUse )
            {
                return hr;
            }
            ++index;
        }

        return PhraseObject.ActivePhrase == null ? null : PhraseObject.ActivePhrase.PromptClue;
    }

    /// <summary>
    /// Like GetFirstExistingResult but also matches the ordinal. Word types go through ResultIndex
    /// and so match on display type; nothing is created on a miss.
    /// </summary>
    public HintResult GetExistingResult( HintType type, int indexOfType )
    {
        int index = -1;
        switch ( type )
        {
            case HintType.WORD_WEB_SEARCH:
            case HintType.WORD_IMAGE_SEARCH:
            case HintType.WORD_WIKI_SEARCH:
            case HintType.WORD_TWITTER_SEARCH:
            case HintType.WORD_COMMON_HINT:
            case HintType.WORD_NEWS_HINT:
            case HintType.WORD_HACKER_HINT:
                index = ResultIndex( type, indexOfType );
                return index >= 0 ? Results[index] : null;

            case HintType.PROMPT:
                return PhraseObject.ActivePhrase == null ? null : PhraseObject.ActivePhrase.PromptClue;

            case HintType.PHRASE_WEB_SEARCH:
                // This is most likely meaningless, but here for completeness
                return PhraseObject.ActivePhrase == null ? null : PhraseObject.ActivePhrase.Hint;
        }

        return null;
    }

    public RootHintPresentation GetExistingPresentation( HintType type, int indexOfType )
    {
        HintResult hr = GetExistingResult( type, indexOfType );
        if ( hr != null )
        {
            return hr.Presentation;
        }
        return null;
    }

    /// <summary>
    /// Same dispatch as GetExistingResult, but word types match on the real type through
    /// TrueResultIndex.
    /// </summary>
    public HintResult GetExistingTrueResult( HintType type, int indexOfType )
    {
        int index = -1;
        switch ( type )
        {
            case HintType.WORD_WEB_SEARCH:
            case HintType.WORD_IMAGE_SEARCH:
            case HintType.WORD_WIKI_SEARCH:
            case HintType.WORD_TWITTER_SEARCH:
            case HintType.WORD_COMMON_HINT:
            case HintType.WORD_NEWS_HINT:
            case HintType.WORD_HACKER_HINT:
                index = TrueResultIndex( type, indexOfType );
                return index >= 0 ? Results[index] : null;

            case HintType.PROMPT:
                return PhraseObject.ActivePhrase == null ? null : PhraseObject.ActivePhrase.PromptClue;

            case HintType.PHRASE_WEB_SEARCH:
                // This is most likely meaningless, but here for completeness
                return PhraseObject.ActivePhrase == null ? null : PhraseObject.ActivePhrase.Hint;
        }

        return null;
    }

    public RootHintPresentation GetExistingTruePresentation( HintType type, int indexOfType )
    {
        HintResult hr = GetExistingTrueResult( type, indexOfType );
        if ( hr != null )
        {
            return hr.Presentation;
        }
        return null;
    }

    /// <summary>
    /// Creating counterpart of the lookups. Each word-level type routes to its find-or-create
    /// getter, so a miss adds a new UNINITIALIZED entry. Prompt and phrase types still come from
    /// the active phrase and are never created.
    /// </summary>
    public HintResult GetResult( HintType type, int indexOfType )
    {
        switch ( type )
        {
            case HintType.WORD_IMAGE_SEARCH:
                return ImageSearchResult( indexOfType );

            case HintType.WORD_WIKI_SEARCH:
                return WikiResult( indexOfType );

            case HintType.WORD_HACKER_HINT:
                return HackerResult(indexOfType);

            case HintType.WORD_TWITTER_SEARCH:
                return TwitterResult( indexOfType );

            case HintType.WORD_COMMON_HINT:
                return CommonResult( indexOfType );

            case HintType.WORD_WEB_SEARCH:
                return WebResult( indexOfType );

            case HintType.WORD_NEWS_HINT:
                return NewsResult( indexOfType );

            case HintType.PROMPT:
                return PhraseObject.ActivePhrase == null ? null : PhraseObject.ActivePhrase.PromptClue;

            case HintType.PHRASE_WEB_SEARCH:
                // This is most likely meaningless, but here for completeness
                return PhraseObject.ActivePhrase == null ? null : PhraseObject.ActivePhrase.Hint;

        }

        return null;
    }

    /// <summary>
    /// First entry whose real type is neither NONE nor PROMPT and that has HasBeenShown set; null
    /// when there is none.
    /// </summary>
    public HintResult FirstShowingResult
    {
        get
        {
            foreach ( HintResult r in Results )
            {
                if ( r.HType != HintType.NONE && r.HType != HintType.PROMPT
                    && r.HasBeenShown == true )
                {
                    return r;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Returns how many earlier calls have seen this type: 0 the first time, when a counter is
    /// added, then 1, 2 and so on. For example, types A, A, B, A give 0, 1, 0, 2.
    /// </summary>
    private int CountResult( List<TypeCounter> counts, HintType t )
    {
        for ( int i = 0; i < counts.Count; i++ )
        {
            if ( counts[i].T == t )
            {
                // Writes a fresh struct back into the list, because changing the copy read from
                // counts[i] would not alter the stored element.
                var c = new TypeCounter { T = t, Count = counts[i].Count + 1 };
                counts[i] = c;

                return c.Count;
            }
        }

        var tc = new TypeCounter { T = t, Count = 0 };
        counts.Add( tc );

        return 0;
    }

    /// <summary>
    /// Rebuilds hint behaviours, in array order, for clues recorded as purchased. Clues that have a
    /// negative LookupIndex or are not purchased are skipped and do not advance any counter. A null
    /// or empty array does nothing.
    /// </summary>
    public void ApplyPuzzleProgressClues( PlayerData.ClueOption[] clues )
    {
        if ( clues == null || clues.Length == 0 )
        {
            return;
        }

        List<TypeCounter> hnc = new List<TypeCounter>( clues.Length );
        for ( int j = 0; j < clues.Length; ++j )
        {
            if ( clues[j].LookupIndex >= 0 && clues[j].Purchased == true )
            {
                HintType type = clues[j].Type;
                HintType displayType = type;
                HintType ofTypeType = type;

                // displayType becomes NONE when the clue has no distinct display type; otherwise
                // it stays equal to type.
                if ( clues[j].DisplayType == type || clues[j].DisplayType == HintType.NONE )
                {
                    displayType = HintType.NONE;
                }
                else
                {
                    ofTypeType = type;
                }

                // CountResult runs once per kept clue, so successive purchased clues of one type
                // get ordinals 0, 1, 2. Each ordinal is passed to HintFactory together with the
                // clue's LookupIndex.
                HintFactory.instance.CreateExistingBehaviorOfType(
                   OwnerWord, type, displayType,
                   CountResult( hnc, ofTypeType ),
                   clues[j].LookupIndex, 0
               );
            }
        }
    }
}
