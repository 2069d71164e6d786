/*
 * Fills a word's Twitter-hint slot with tweets and builds a TwitterHintPresentation for it.
 * BeginHint marks the slot IN_PROGRESS and prefers a recorded ResultsCan, which a coroutine serves
 * after its delay. Failing that, it reuses tweets from an earlier successful Twitter result on the
 * same word. Live results reach OnComplete, which scores each tweet for recency, length, URLs,
 * shouting, non-ASCII text and mentions, and stores the list sorted best first.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class TwitterHintBehavior : HintBehavior
{
	protected override void Start ()
	{
		base.Start();
	}
	
	public override HintType HType
	{
		get { return HintType.WORD_TWITTER_SEARCH; }
	}

    /// <summary>
    /// Marks the slot IN_PROGRESS and serves the flow's recorded result, or else reuses an earlier
    /// result; with neither it is a FAILURE.
    /// </summary>
    public override void BeginHint(PhraseWord word, int indexOfType)
    {
        mIndexOfType = indexOfType;
        OwnerWord = word;
        HintCache.TwtResult result = word.Hints.TwitterResult(mIndexOfType);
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
    /// The slot is fetched again after the wait; a canned result supplies exactly one tweet.
    /// </summary>
    IEnumerator ProcessCannedResults(ResultsCan can)
    {
        if (can.ResultDelay > 0)
        {
            yield return new WaitForSeconds(can.ResultDelay);
        }

        HintCache.TwtResult result =OwnerWord.Hints.TwitterResult(mIndexOfType);

        Tweet sr = can.GetCannedResult() as Tweet;

        Asserts.Assert(sr != null);
        result.Result = HintResult.ResultValue.SUCCESS;
        result.Tweets = new Tweet[] { sr };
        result.XmlLookupIndex = (can.XmlLookupIndex);
        RequestSecondaryActivation();
        can.Used = true;

        TwitterHintPresentation.CreateInstance(result);


        result.Presentation.OverrideDisplayType = OverrideDisplayType;


    }



    /// <summary>
    /// Builds a standalone presentation from one tweet, with no owner word or slot, XmlLookupIndex
    /// -1 and the display type fixed to WORD_TWITTER_SEARCH.
    /// </summary>
    public static RootHintPresentation CreatePresentation(Tweet sr)
    {
        HintCache.TwtResult result = new HintCache.TwtResult();
        Asserts.Assert(sr != null);
        result.Result = HintResult.ResultValue.SUCCESS;
        result.Tweets = new Tweet[] { sr };
        result.XmlLookupIndex = (-1);

        TwitterHintPresentation.CreateInstance(result);
        result.Presentation.OverrideDisplayType = HintType.WORD_TWITTER_SEARCH;
        return result.Presentation;

    }

    /// <summary>
    /// Fills slot indexOfType on w from the canned tweet at xmlLookupIndex, records the passed
    /// index and shows the tweet as type h; a missing can sets FAILURE and logs an error.
    /// </summary>
    public static void GenerateResult(PhraseWord w, HintType h, HintType overrideType, int indexOfType, int xmlLookupIndex)
    {
        Asserts.Assert(xmlLookupIndex >= 0);
        HintCache.TwtResult res = w.Hints.TwitterResult(indexOfType);
        ResultsCan can = w.GetCannedResult(HintType.WORD_TWITTER_SEARCH, xmlLookupIndex, true);
        if (can == null)
        {
            res.Result = HintResult.ResultValue.FAILURE;
            Debug.LogError("No Twitter result on word \"" + w.Text + "\" with index=" + xmlLookupIndex);
            return;
        }

        Tweet sr = can.GetCannedResult() as Tweet;

        res.Result = HintResult.ResultValue.SUCCESS;
        res.Tweets = new Tweet[] { sr };
        res.XmlLookupIndex = (xmlLookupIndex);

        TwitterHintPresentation.CreateInstance(res);
        res.Presentation.OverrideDisplayType = h;
    }

	
	/// <summary>
	/// Takes the first earlier SUCCESS result of this type on the word that still has unused
	/// tweets. This slot gets a reference to that same Tweets array, so both slots draw from one
	/// shared set.
	/// </summary>
	private bool CheckForExistingResults()
	{
		HintResult[] r = OwnerWord.AllResultsOfType(HType);
		
		foreach(HintResult hr in r)
		{
			HintCache.TwtResult twr = hr as HintCache.TwtResult;
			if (twr != null && twr.HasUnusedTweets && twr.Result == HintResult.ResultValue.SUCCESS)
			{
                HintCache.TwtResult res = OwnerWord.Hints.TwitterResult(mIndexOfType);
				res.Result = HintResult.ResultValue.SUCCESS;
				res.Tweets = twr.Tweets;
				
				TwitterHintPresentation.CreateInstance(res);
				res.Presentation.OverrideDisplayType = OverrideDisplayType;
				
				RequestSecondaryActivation();

				return true;
			}	
		}
		return false;
	}
	
   /// <summary>
   /// An error sets FAILURE and clears Tweets; otherwise the whole result list is kept, sorted by
   /// SortTwitterResults.
   /// </summary>
   void OnComplete(TwitterSearchResults results, System.Object userParams, string query, string errorMsg, JsonRequest req)
	{
		HintCache.TwtResult res = OwnerWord.Hints.TwitterResult(mIndexOfType);
		
		if (errorMsg != null)
		{
			ErrorDialog.instance.ErrorString = errorMsg;

            res.Result = HintResult.ResultValue.FAILURE;
			res.Tweets = null;
		}
		else
		{
			res.Result = HintResult.ResultValue.SUCCESS;


			res.Tweets = SortTwitterResults(results.results);

			RequestSecondaryActivation();

			TwitterHintPresentation.CreateInstance(res);
			res.Presentation.OverrideDisplayType = OverrideDisplayType;	
		}
	}


    /// <summary>
    /// Rates every tweet against one captured current time so they share a reference point, then
    /// sorts the same array in place with the highest rating first.
    /// </summary>
    Tweet[] SortTwitterResults(Tweet[] tweets)
    {
        DateTime curTime = DateTime.Now;
        foreach (Tweet t in tweets)
        {
            t.RelevanceRating = EvaluateTweetRelevance(t, curTime);
        }

        Array.Sort(tweets, delegate(Tweet x, Tweet y)
        {
            return -x.RelevanceRating.CompareTo(y.RelevanceRating);
        });



        return tweets;

    }

    /// <summary>
    /// Recency bonus: under a minute +3, under an hour +2, under a day +1, older 0. For example, a
    /// 30-minute-old, 80-character tweet with 5 non-ASCII characters, no URL, no shouting and one @
    /// scores 2 + 8 - 7.5 = 2.5.
    /// </summary>
    float EvaluateTweetRelevance(Tweet tweet, DateTime curTime)
    {
        TimeSpan ts = curTime - tweet.created_at;
        float result = 0.0f;
        if (ts.TotalDays < 1)
        {
            if (ts.TotalHours < 1)
            {
                if (ts.TotalMinutes < 1)
                {
                    result += 3;
                }
                else
                {
                    result += 2;
                }
            }
            else
            {
                result += 1;
            }
        }



        int asciiChars = 0; int atCount = 0;
        bool shouting;
        // Characters that are not ASCII count against the tweet.
        bool containsUrl = StringUtils.FastContainsUrl(tweet.text, out asciiChars, out atCount, out shouting);
        if (containsUrl)
        {
            result -= 12;
        }
        if (shouting)
        {
            result -= 8;
        }

        // For example, a 100-character ASCII tweet with no URL earns 10 plus its recency bonus. A
        // URL costs 12 and shouting costs 8.
        result += tweet.text.Length * .1f;
        int nonAsciiChars = tweet.text.Length - asciiChars;
       
        // Each non-ASCII character costs 1.5, so a few of them can cancel the length bonus of many
        // ordinary characters.
        result -= nonAsciiChars * 1.5f;
        // Only more than one @ adds a per-@ penalty, so 2 of them cost 5.
        if (atCount > 1)
        {
            result -= atCount * 2.5f;
        }
        return result;
    }

}
