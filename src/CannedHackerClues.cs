/*
 * Holds a small fixed table of canned hacker-hint entries, each pairing a lookup name with a
 * prepared web-style result (title, display URL and description) wrapped as a WORD_HACKER_HINT
 * clue. Start creates the list and fills it, and GetCan then searches that list by name without
 * regard to case, returning the wrapped result or null. GetCan must not be called before the
 * component has started, because Results stays null until Start runs.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class CannedHackerClues : MonoBehaviour
{
    /// <summary>
    /// Pairs the name that GetCan matches against with the canned result it hands back.
    /// </summary>
    public class HackerCan
    {
        public string Name;
        public CannedClueResult<Web_BingResults> Can;
    }

    /// <summary>
    /// Null until Start runs; then filled once, in insertion order, by GenerateCannedClues.
    /// </summary>
    protected List<HackerCan> Results;
    public CannedHackerClues()
      : base()
    { }

    /// <summary>
    /// Linear scan that returns the first entry whose name equals str ignoring case, e.g. "SNARF"
    /// finds the "snarf" entry.
    /// </summary>
    public CannedClueResult<Web_BingResults> GetCan(string str)
    {
        foreach (var result in Results)
        {
            if (string.Compare(str, result.Name, true) == 0)
            {
                return result.Can;
            }
        }
        // No match, including an empty list, yields null, so callers must check the result.
        return null;
    }

    // Use this for initialization
    void Start()
    {
        Results = new List<HackerCan>();
        // Must follow the allocation above, since GenerateCannedClues adds straight into Results.
        GenerateCannedClues();
    }

    private void GenerateCannedClues()
    {
        // Every entry follows the same pattern: wrap the result object in a WORD_HACKER_HINT clue
        // with a 0f third argument, set the lookup name, then fill title, display URL and
        // description.
        HackerCan rudes = new HackerCan();
        Web_BingResults bing = new Web_BingResults();
        {
            rudes.Can = new CannedClueResult<Web_BingResults>(HintType.WORD_HACKER_HINT, bing, 0f);
            rudes.Name = "rudes";
            bing.Title = "Hacker Jargon File: rude";
            bing.DisplayUrl = "http://catb.org/jargon/html/R/rude.html";
            bing.Description = "3. Anything that manipulates a shared resource without regard for its other users in such a way as to cause a (non-fatal) problem...";
        }
        // Entries are appended in order, and GetCan returns the first match, so a later entry
        // reusing a name would never be found.
        Results.Add(rudes);

        // ==========================================================================================
        HackerCan frogs = new HackerCan();
        Web_BingResults frogBing = new Web_BingResults();
        {
            frogs.Can = new CannedClueResult<Web_BingResults>(HintType.WORD_HACKER_HINT, frogBing, 0f);
            frogs.Name = "frogs";
            frogBing.Title = "Hacker Jargon File: frog";
            frogBing.DisplayUrl = "http://www.catb.org/jargon/html/F/frog.html";
            frogBing.Description = "4. n. Of people, somewhere in between a turkey and a toad.";
        }
        Results.Add(frogs);

        // ==========================================================================================
        HackerCan snarf = new HackerCan();
        Web_BingResults snarfBing = new Web_BingResults();
        {
            snarf.Can = new CannedClueResult<Web_BingResults>(HintType.WORD_HACKER_HINT, snarfBing, 0f);
            snarf.Name = "snarf";
            snarfBing.Title = "Hacker Jargon File: snarf";
            snarfBing.DisplayUrl = "http://www.catb.org/jargon/html/S/snarf.html";
            snarfBing.Description = "1. To grab, esp. to grab a large document or file for the purpose of using it with or without the author's permission";
        }
        Results.Add(snarf);

        // ==========================================================================================
        HackerCan bogon = new HackerCan();
        Web_BingResults bonRes = new Web_BingResults();
        {
            bogon.Can = new CannedClueResult<Web_BingResults>(HintType.WORD_HACKER_HINT, bonRes, 0f);
            bogon.Name = "bogon";
            bonRes.Title = "Hacker Jargon File: bogon";
            bonRes.DisplayUrl = "http://www.catb.org/jargon/html/B/bogon.html";
            bonRes.Description = "5. A person who is bogus or who says bogus things. This was historically the original usage, but has been overtaken by its derivative senses 1--4. See also bogosity, bogus; compare psyton, fat electrons, magic smoke.";
        }
        Results.Add(bogon);

        // ==========================================================================================
        HackerCan velveeta = new HackerCan();
        Web_BingResults velvetResults = new Web_BingResults();
        {
            velveeta.Can = new CannedClueResult<Web_BingResults>(HintType.WORD_HACKER_HINT, velvetResults, 0f);
            velveeta.Name = "velveeta";
            velvetResults.Title = "Hacker Jargon File: velveeta";
            velvetResults.DisplayUrl = "http://catb.org/jargon/html/V/velveeta.html";
            velvetResults.Description = "[Usenet: by analogy with spam. The trade name Velveeta is attached in the U.S. to a particularly nasty processed-cheese spread.] Also knows as ECP; a message that is excessively cross-posted, as opposed to spam which is too frequently posted...";
            Results.Add(velveeta);
        }

    }
}
