using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scores web results in several passes. Negative relevance means a result was rejected, and a sort
/// follows each pass so the best results come first.
/// </summary>
public class FilterWebResults
{
    /// <summary>
    /// Plain substring tests against the display URL. Any match sets relevance to -100, which also
    /// ends the search-term test for that URL.
    /// </summary>
    public static string[] InadmissibleUrls = {
                "dictionary.",
                "merriam-webster.",
                "askdefine.",
                "thesaurus.",
                "allwords.",
                "wiktionary.",
                "wikipedia.",
                "/Dictionary",
                "answers.",
                "britannica.",
                "wordreference"
        };

    public static string[] SEO_WordRoots = {
                "buy",
                "shop",
                "product",
                "stock",
                "price",
                "deals",
                "latest",
                "games,",
                "free",
                "news"
        };

    /// <summary>
    /// Results scoring below this value are skipped by the later passes.
    /// </summary>
    public static float UselessThreshold = -20;

    /// <summary>
    /// Indexed by how many times the search term appears. Two appearances score best (11); one
    /// appearance scores 9. Zero, and six or more, earn nothing, because counts of six or more fall
    /// outside the table.
    /// </summary>
    public static float[] SearchTermOccurenceValueTable = {
            /* 0 */ 0.0f,
            /* 1 */ 9f,
            /* 2 */ 11f,
            /* 3 */ 7f,
            /* 4 */ 2.0f,
            /* 5 */ 1.0f,
            /* 6 */ 0.0f,
        };

    /// <summary>
    /// Fast filter using easy to see criteria to reduce raw
    /// collated result set by approximate 10% - 20%.
    /// </summary>
    /// <param name="results"></param>
    /// <param name="searchTerm"></param>
    public static void ScanUrlsAndInitializeRelevance(Web_BingResults[] results, string searchTerm)
    {
        int i;
        for (i = 0; i < results.Length; ++i)
        {
            results[i]._OriginalIndex = i;
            results[i]._Relevance = 0;
            for (int j = 0; j < InadmissibleUrls.Length; ++j)
            {
                string url = results[i].DisplayUrl;
                if (url.Contains(InadmissibleUrls[j]))
                {
                    results[i]._Relevance = -100.0f;
                    break;
                }
                // Runs once per non-matching entry in the list above, so a search term found in
                // the host name costs 7.5 for each such entry, not just once. Terms of two
                // characters or fewer are not tested.
                if (searchTerm.Length > 2)
                {
                    int index = url.IndexOf('/');
                    if (index < 0)
                    {
                        index = url.Length;
                    }
                    // Only the text before the first '/' is compared, and it is lower-cased. The
                    // search term is expected to be lower case already.
                    if (url.Substring(0, index).ToLower().Contains(searchTerm))
                    {
                        results[i]._Relevance -= 7.5f;
                    }
                }
            }
        }
    }

    public static bool IsSearchTermSeo(string searchTerm)
    {
        for (int i = 0; i < SEO_WordRoots.Length; ++i)
        {
            if (string.Equals(searchTerm, SEO_WordRoots[i]))
            {
                return true;
            }
        }
        return false;
    }

    public static void ComputePreliminaryEvaluation(Web_BingResults[] results, string searchTerm)
    {
        bool isSearchTermSeo = IsSearchTermSeo(searchTerm);
        for (int i = 0; i < results.Length; ++i)
        {
            if (results[i]._Relevance < 0)
            {
                continue;
            }
            string description = results[i].Description;
            int commaCount = StringUtils.CountCharacterOccurences(description, ',');
            // Four commas cost 14, and five or more cost 18 (10 + min((n-4)*4, 8)).
            bool highCommaCount = commaCount > 3;
            if (highCommaCount)
            {
                results[i]._Relevance -= 10.0f;
                results[i]._Relevance -= Mathf.Clamp((commaCount - 4) * 4, 0f, 8f);
            }

            int dollarCount = StringUtils.CountCharacterOccurences(description, '$');
            // The penalty grows with the square of the count, so 3 dollar signs cost 18.
            results[i]._Relevance -= dollarCount * dollarCount * 2.0f;

            results[i]._LowerDescription = description.ToLower();  // strictly ascii: saves time; using LocaleUtils.ToLower() inexplicably SLOW

            // If the search term is itself an SEO word, its own root would be found in every
            // description, so the SEO-word pass is skipped.
            if (isSearchTermSeo)
            {
                continue;
            }

            for (int k = 0; k < SEO_WordRoots.Length; ++k)
            {
                if (results[i]._LowerDescription.Contains(SEO_WordRoots[k]))
                {
                    results[i]._Relevance -= 15;
                    if (results[i]._Relevance < UselessThreshold)
                    {
                        break;
                    }
                }
            }
        }
        SortResults(results);
    }

    /// <summary>
    /// This element updates the relevance factor of the search results returned
    /// from the first sort.  Longer descriptions, earlier search positions and a good
    /// number of occurrences of the search term raise the relevance; urls and bad words
    /// in the description lower it.  The results are sorted again afterwards.
    /// </summary>
    /// <param name="results"></param>
    /// <param name="searchTermLemma"></param>
    /// <param name="targetSetSize">Evaluation stops once this many results rate above the threshold.</param>
    /// <param name="ratingThreshold"></param>
    /// <returns>The number of results rated above the threshold.</returns>
    public static int EvaluateLeadingCandidates(Web_BingResults[] results, string searchTermLemma, int targetSetSize, float ratingThreshold)
    {
        int outcome = 0;

        // A 33-character description adds 2 relevance.
        float wordLengthFactor = 2.0f / 33;

        //
        // Reorder values to prefer the first entries; forces a web search bias on relevance from
        // best to least best.
        //
        float orderFactor = 5.0f;
        float naughtyWordPenalty = orderFactor * 2.0f;
        int resultLength = results.Length;
        float resLen = results.Length;
        int lemmaLength = searchTermLemma.Length;

        for (int i = 0; i < resultLength; ++i)
        {
            Web_BingResults r = results[i];
            if (r._Relevance < UselessThreshold)
                continue;

            //
            // Longer descriptions earn more relevance, and results found earlier
            // in the search earn a bonus.
            //
            float relevEval = r._LowerDescription.Length * wordLengthFactor;
            // The first of 20 results scores (20-0)/20*5 = 5, and the last scores 0.25. This
            // relies on _OriginalIndex set by ScanUrlsAndInitializeRelevance.
            float searchPosition = (resLen - r._OriginalIndex) / resLen;
            searchPosition *= orderFactor;  // to emphasize search results over user-written ones

            //
            // See if the search term appears in a decent/useful spot in the result
            //
            String[] words = StringUtils.InternetSplit(r._LowerDescription);
            int lemmaMatches = 0;
            int numNaughty = 0;
            foreach (var w in words)
            {
                int l = w.Length;
                // Only words up to 3 characters longer than the lemma are stripped and compared,
                // which allows for suffixes or punctuation without stripping every word.
                if (l >= lemmaLength && l < lemmaLength + 4)
                {
                    string strippedWord = PhraseWord.StripWord(w);
                    if (string.Equals(strippedWord, searchTermLemma))
                        ++lemmaMatches;
                }
            }

            float occurrenceScore = 0;
            if (lemmaMatches > 0 && lemmaMatches < SearchTermOccurenceValueTable.Length)
                occurrenceScore = SearchTermOccurenceValueTable[lemmaMatches];

            r._Relevance += occurrenceScore + relevEval + searchPosition;

            //
            // Penalize any results from sources that contain Urls,
            // which may contain various sorts of junk
            //
            if (r._Relevance > HintFactory.WebSearchParams.SelectionRelevanceMinimum && r._LowerDescription != null && StringUtils.FastContainsUrl(r._LowerDescription))
            {
                r._Relevance -= 7.5f;
            }

            //
            // Gather a count of NSFW words, and penalize for these counts.
            //
            if (r._Relevance > HintFactory.WebSearchParams.SelectionRelevanceMinimum * 0.5f && r._LowerDescription != null)
            {
                foreach (var w in words)
                {
                    if (PhraseLoader.instance.BadWords.IsBadLower(w))
                    {
                        numNaughty++;
                    }
                }
            }
            // Each bad word costs 10, which is twice the highest position bonus.
            r._Relevance -= numNaughty * naughtyWordPenalty;

            if (r._Relevance > ratingThreshold)
            {
                outcome++;

                // The loop stops early once enough results pass the threshold, so results after
                // that point keep their preliminary scores.
                if (outcome >= targetSetSize)
                {
                    break;
                }
            }
        }

        //
        // Reorganize the list to reflect the latest observations.
        //

        SortResults(results);

        return outcome;
    }

    public static void SortResults(Web_BingResults[] results)
    {
        // Sorts in descending order of relevance. Array.Sort is not stable, so results with equal
        // scores can change order.
        Array.Sort(results, (Web_BingResults x, Web_BingResults y) =>
        {
            return -x._Relevance.CompareTo(y._Relevance);
        });
    }
}
