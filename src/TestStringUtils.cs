/*
 * Manual test harness that, on Start, runs whichever of five checks its Inspector flags enable and
 * writes the outcomes to the Unity console for a person to read. Fixed sample arrays feed URL
 * detection, camel-case splitting, internet-word splitting, hint-text analysis and HTML entity
 * decoding in the helper classes. Two private BuildResult overloads join split output into one
 * space-separated line, reusing the caller's StringBuilder. The hint-text analysis runs as a
 * coroutine one second later and reads the active phrase, so that phrase must exist by then.
 * Nothing is asserted; results are judged by eye.
 */
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;

public class TestStringUtils : MonoBehaviour {
    /// <summary>
    /// Off by default, unlike the four flags further down, so the long URL sample list is only
    /// scanned when this is ticked in the Inspector.
    /// </summary>
    public bool TestFastContainsUrl = false;

    /// <summary>
    /// Sample social-media lines, some with links and some with only dots, at-signs or numbers in
    /// them, fed one at a time to the URL detector.
    /// </summary>
    private string[] UrlStrings = new string[] {
        "@penfan I just assumed you were in Colorado or Washington.",
        "PLEASE READ INSTRUCTIONS COMPLETELY BEFORE ASSEMBLY pic.twitter.com/IJcOjoZ4",
        "@penfan I feel like I’ve lost the thread here.",
        "@penfan I don’t think you understand how incredibly fine .38mm is.",
        "@penfan wow. I heard that’s what cavemen used. I can probably get 2.5 lines inside one of yours",
        "@inkbeard that was a amazing pen in the mid 80s. The future is finer.",
        "Recent Top Stories: The Universe Has Almost Stopped Making New Stars http://oak.ctx.ly/r/1683 ",
        "If you want to talk about pens, you’d better be talking about Uniball Gel RT Micro .38mm pens or nothing at all.",
        "@oddpaths can’t happen soon enough",
        "@ovenguy go to Home Depot,buy some fireplace bricks, put them in your oven and then learn to make pizza.",
        "@techlean it boils down to ecosystem you’re invested in. I lean toward ios, but that’s a personal preference.",
        "@tabletuser yes, you can hold it one handed with no problems so far.",
        "To be clear, the iPad Mini is a silly purchase if you have any other iPad, but I greatly prefer the 7-inch to 10-inch size.",
        "@weeklyreader it’ll be up next week.",
        "@gadget42 probably for me. Works much better for what I use it for.",
        "@padowner nope",
        "@padowner if you already have an iPad, it’s absolutely unnecessary. That’s why I’m prolly gonna sell my iPad 3.",
        "@biasfinder Continue to find the biases you want to see.",
        "I really love the iPad Mini.", 
        "@animfan1 @animfan2 oh man, I hadn’t even thought about that but it would be wonderful!",
        "@filmgoer Limited 2D showings in most cities, it seems like.",
        "@skywatch99 @waiter They pushed to “by the end of November”",
        "Excuse me. If you're going to cast Sally Field as Mary Todd Lincoln, maybe have the guts to cast Burt Reynolds as Abe.",
        "@nerdvoter We’re all proud of you, Pat. The nerds won this election.",
        ".@NYCmayorsoffice announces partnership with @Airbnb to help NYers displaced by #Sandy find free places to stay: http://airbnb.com/sandy ",
        "@framerate I don’t have strong feelings on the 48fps thing. I don’t have first-hand experience. My inclination is to trust peter jackson.",
        "@ticketbuyer You buy them with the ticket surcharge, and each additional viewing after the first, you save the theater money.",
        "@signreader All signs say no.",
        "If you really want to see the Hobbit when it opens, but hate 3D, you should watch this video: http://www.youtube.com/watch?v=Ua5smxPXy8E …",
        "@glassesguy You can convert two pairs of 3D glasses into two pairs of 2D glasses pretty easily. http://www.youtube.com/watch?v=Ua5smxPXy8E …",
        "@phone_shopper Yeah, that’s pretty much how I feel about WinPho8",
        "@phone_shopper I’d probably get the Nexus 4. It’s a safe bet. Or an iPhone 5. I wouldn’t get a 4 at this point.",
        "@phone_shopper Which Lumia?",
        "@updatecritic is profoundly dumb > the dumbest shit, or less so?",
        "@updatecritic When a primary selling point for the tablet is “You get Office” but they bury the update, it’s profoundly dumb.",
        "@updatecritic Just because they’ve always done it that way, doesn’t mean it isn’t dumb.",
        "@updatecritic The Modern one should indicate that then. Right now it says “No important updates are scheduled to be installed”",
        "I didn’t realize that there are two different versions of Windows Update on the Surface RT. That’s profoundly dumb.",
        "iOS has started replacing exactly with iCarly. This is a bad thing?",
        "@knottier it’s exactly the same knot you use to tie your shoes.",
        "@futurewatch In 2016, expect to see a younger, hipper, more urban rich white guy on the GOP ticket for President.",
        "That Rove stuff really happened, right? Have the Taiwanese animated it yet?",
        "Drama Behind Securing Crippled Crane in Manhattan. http://17o.r2.ly/ ",
        "@friendly1 thanks!",
        "@brewfan thanks Lee!",
        "@outrofan @clip_maker outro music!",
        "@voter77 the problem is that moderates don’t vote in the primaries in force, so evangelicals and wing nuts decide the GOP candidate.",
        "@voter77 I would have had to think about who I voted for if Huntsman survived the primaries. He doesn’t hate women and isn't a fascist.",
        "@partywatch when one party leans toward fascism, it helps you ignore the stuff you dislike about the other guys.",
        "Remember, if you’re a moderate Republican and think your candidates have been too conservative for the last decade, vote in the primary.",
        "@exerciser is that a drinking thing or an exercise thing?",
        "@clip_maker I don’t even remember discussing this topic. I think this is a ginned up clip, sir.",
        "@brewfan @screenwriter1 I think those people are pretty awful@ but Twitter has this amazing block feature.",
        "@statfan @screenwriter1 Nate Silver : Statistics :: Karl Rove : Evil",
        "@statfan amazing to me that all the swing states are going Obama. I wonder if that has to do with the incredibly negative ads at the end.",
        "@signreader @podcast_pal @podcast_host don’t bring me into this you dirty buttchugger!",
        "@spendtracker Dems spent 60 million.",
        "@spendtracker In the car, so i dont have a link, but what i read said the GOP oriented superpacs spent half a billion dollars in October.",
        "@classmate that’s the next class :)",
        "Weirdest moment of the night was the instructor explaining that the knitted uterus for the birthing demo was too tight for a good demo.",
        "After looking at SuperPAC spending, I’m glad that you still can’t buy an election in the US.",
        "Apparently the winner of the Presidential election was declared while we were watching a childbirth video.",
        "@guesser137 having a girl! Crisis averted!",
        "@goodfriend thanks man!",
        "@oldbuddy thanks Kim :)",
        "@earlyvoter voted this morning right after the polls opened!",
        "@newsfriend thanks Alex!",
        "@oldbuddy Yup! scary, right?",
        "@babyguesser baby girl! She’s due in January. :)",
        "NPR’s Big Board is my favorite election-at-a-glance tool. http://election2012.npr.org/bigboard/president.html …",
        "@studiofan oh, you guys have an Apple SAN with the podcast studio software running? That’s sweet.",
        "First childbirth class tonight. Is anything else important happening tonight?",
        "@studiofan What are you doing differently?",
        "btw, updated our emergency gear guide with h20 sterilization/filtration http://thewirecutter.com/2012/10/gear-in-case-of-emergency/ … http://www.amazon.com/exec/obidos/ASIN/B000BBF2RY/thewire06-20 … http://www.amazon.com/exec/obidos/ASIN/B003A1MURC/thewire06-20 …",
        "@fontnerd Sub pixel rendering for fonts would be huge. Not sure why they don’t support. Maybe IP issue?",
        "@candyfan we’re down to dark chocolate milky ways. It’s pretty grim.",
        "@reviewreader QL coming tomorrow, I’ll write something up when I use it more.",
        "@osfan To be 100% correct, I don’t like Windows 8 RT. The Surface is fine hardware chained to a turd of an OS.",
        "@reviewreader @listener1 @listener2 @screenwriter1 We talked about it at length on last week’s podcast. The TLDR is that I think it’s bad",
        "@videofan We just shot it.",
        "This week on Still Untitled, @cohost1, @cohost2, and I chat about James Bond, and get a bunch of stuff wrong, it seems http://www.tested.com/videos/450770-still-untitled-adam-savage-project-bond-james-bond-1162012/ …"        
    };
    
    
    /// <summary>
    /// Camel-case inputs covering acronym runs, digits, a leading symbol, all-caps words and
    /// punctuation in the middle; each is split two ways and logged side by side.
    /// </summary>
    private string[] CamelCaseCases = new string[] {
        "#Cowabunga", "casedWordHTTPWriter", "nothing", "ABBA", "Computer", "aComputer", "anAppleComputer", "anIBM", "anIBMComputer", 
        "AppleComputer", "IBMComputer", "One123Two789", "HTTPWriter", "HTTPWriter2", "One123Two789One!@#Two789One123Two789", "ONE123Two789"
    };
    
    /// <summary>
    /// Adds dots, hyphens and colons to the camel-case mix, as input for the internet-word
    /// splitter.
    /// </summary>
    private string[] InternetCaseCases = new string[] {
        "#Cowabunga", ".casedWordHTTPWriter", "nothing", "ABBA-blah", "Computer", "aComputer", "aCom...puter", "anAppleComputer", "anIBM", "anIBMComputer", 
        "AppleComputer", "IBMComputer", "One123Two789", "HTTPWriter", "HTTPWriter2", "One123Two789One!@#Two789One123Two789", "election-at-a-glance", 
        "NateSilver:Statistics::KarlRove:Evil"
    };
    
    // Internet Text
    private string[] InternetAnalysisCases = new string[] {
        "_Cowabunga_Blah", "CowabungaCole", "BlahCowabunga", "Cowabunga_Cole", "ColeCowabunga", "ColeCowabungaCole", "ColeCowabungaColeCole"
    };
    
    /// <summary>
    /// Public fields show up as Inspector checkboxes, so each run can be switched off without
    /// editing code.
    /// </summary>
    public bool TestSplitCamelCase = true;
    public bool TestInternetCase = true;
    public bool TestInternetAnalysis = true;
    public bool TestHtmlDecode = true;
    
    /// <summary>
    /// Entity-encoded input; htmlDesired holds the text expected after decoding, with &amp;amp;,
    /// &amp;quot;, &amp;lt; and &amp;gt; turned back into their characters and everything else left
    /// as is.
    /// </summary>
    private string htmlCase = "hello&amp; *, blahblah$' jkll;~ &amp;_-&quot;&quot; &lt;blah&gt; :)";
    private string htmlDesired = "hello& *, blahblah$' jkll;~ &_-\"\" <blah> :)";
    
	/// <summary>
	/// Runs the enabled checks in this order; the hint-text analysis only starts here and, because
	/// it waits one second first, its output appears after the HTML test's.
	/// </summary>
	void Start () {
        if (TestFastContainsUrl)
            RunContainsUrl();
        
        if (TestSplitCamelCase)
            RunSplitCamelCase();
        
        if (TestInternetCase)
            RunInternetCase();
        
        if (TestInternetAnalysis)
            StartCoroutine(RunInternetTextAnalysis());
        
        if (TestHtmlDecode)
            RunHtmlTest();
	}
    
    /// <summary>
    /// Logs each sample with a YES or NO prefix; NO carries two spaces so the sample text lines up
    /// under the three-letter YES.
    /// </summary>
    private void RunContainsUrl() {
        foreach (string str in UrlStrings) {
            bool value = StringUtils.FastContainsUrl(str);
            
            if (value)
                Debug.Log(string.Format("YES {0}", str));
            else
                Debug.Log(string.Format("NO  {0}", str));
        }
    }
    
    /// <summary>
    /// Joins the strings with one space between them and none at the ends: the flag skips the
    /// separator before the first item, so [a, b, c] gives "a b c" and an empty list gives an empty
    /// string.
    /// </summary>
    private string BuildResult(List<string> results, StringBuilder sb) {
        // Clears the shared builder first, so text left in it by an earlier caller never reaches
        // the result.
        sb.Length = 0;
        bool tog = false;
        
        foreach (string str in results) {
            if (tog) {
                sb.Append(" ");
            }
            sb.Append(str);
            tog = true;
        }
        
        return sb.ToString();
    }

    /// <summary>
    /// Same join as the overload above, but reads the Str text of each split result.
    /// </summary>
    private string BuildResult(List<StringUtils.SplitResult> results, StringBuilder sb) {
        sb.Length = 0;
        bool tog = false;
            
        foreach (StringUtils.SplitResult sr in results) {
            if (tog) {
                sb.Append(" ");
            }
            sb.Append(sr.Str);
            tog = true;
        }
        
        return sb.ToString();
    }
    
    /// <summary>
    /// Logs each case as input, regex split and list split on one line so the two split methods can
    /// be compared.
    /// </summary>
    private void RunSplitCamelCase() {
        StringBuilder sb = new StringBuilder(64);
        List<string> l = new List<string>();
        foreach (string str in CamelCaseCases) {
            // The same list and builder are reused for every case, and nothing in this method
            // clears the list between calls.
            StringUtils.SplitCamelCase(str, l, sb);
            // Format arguments are evaluated left to right, so the regex split runs before
            // BuildResult clears and refills sb.
            Debug.Log(string.Format("{0} ==> {1} ==> {2}", str, StringUtils.SplitCamelCaseRegex(str), BuildResult(l, sb)));
        }
    }

    /// <summary>
    /// Splits each internet-style word into split results and logs them joined; the result list,
    /// the candidates list and the builder are created once and shared across all cases.
    /// </summary>
    private void RunInternetCase() {
        StringBuilder sb = new StringBuilder(64);
        List<StringUtils.SplitResult> l = new List<StringUtils.SplitResult>();
        List<string> candidates = new List<string>();
        foreach (string str in InternetCaseCases) {
            StringUtils.SplitInternetWord(str, l, candidates, sb);
            Debug.Log(string.Format("{0} ==> {1}", str, BuildResult(l, sb)));
        }
    }
    
    /// <summary>
    /// Coroutine that waits one second, then analyzes each case against the first word of the
    /// active phrase and logs every word it returns.
    /// </summary>
    private IEnumerator RunInternetTextAnalysis() {
        yield return new WaitForSeconds(1.0f);
        
        StringBuilder sb = new StringBuilder(64);
        
        foreach (string str in InternetAnalysisCases) {
            
            // Reset per case so each log entry holds one case only.
            sb.Length = 0;
            int nHintWords;
            // Words[0] is read for every case, so the active phrase must be set and hold at least
            // one word by the time the wait ends.
            DisplayableWord[] words = AnalyzeHintText.AnalyzeInternetText(str, PhraseObject.ActivePhrase.Words[0], out nHintWords);
            sb.Append("Start: ");
            sb.Append(str + "\n");
            
            foreach (DisplayableWord dw in words) {
                // Each returned word goes on its own line, with phrase words marked by an arrow
                // suffix.
                sb.Append(dw.ActualText);
                if (dw.isPhraseWord)
                    sb.Append(" ==> Phrase");
                
                sb.Append("\n");
            }
            
            Debug.Log(sb.ToString());
        }
    }
    
    /// <summary>
    /// Logs the decoded string followed by the expected one, leaving the comparison to whoever
    /// reads the console.
    /// </summary>
    private void RunHtmlTest() {
        string result = HtmlUtils.DecodeSpecialChars(htmlCase);
        Debug.Log(result);
        Debug.Log(htmlDesired);
    }
}
