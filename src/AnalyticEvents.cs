/*
 * Formats each play event as an event name plus space-separated key=value pairs and writes it to
 * the Unity log through the shared LogEvent, so every public method differs only in its event name
 * and the values it joins.
 */
using UnityEngine;

/// <summary>
/// The play events the game reports. No analytics service is attached, so each event is written
/// to the log with its values.
/// </summary>
public static class AnalyticEvents
{
    /// <summary>
    /// Every line has the form "Analytics Name: values"; with an empty values string, as
    /// OutOfHearts passes, the line ends right after the colon.
    /// </summary>
    static void LogEvent(string eventName, string values)
    {
        Debug.Log("Analytics " + eventName + ": " + values);
    }

    public static void LogBeginPlaySession(int chapterIndex, int resourceIndex, string resourceName)
    {
        LogEvent("BeginPlaySession", "chapter=" + chapterIndex + " resource=" + resourceIndex + " name=" + resourceName);
    }

    public static void LogPuzzleSelection(int chapter, int puzzle)
    {
        LogEvent("PuzzleSelection", "chapter=" + chapter + " puzzle=" + puzzle);
    }

    public static void LogStoreExit(float viewTime)
    {
        LogEvent("StoreExit", "viewTime=" + viewTime);
    }

    /// <summary>
    /// readIndex is logged under the key word, the same key WordSolved and ClueSearched use for it.
    /// </summary>
    public static void LogIncorrectGuess(int readIndex, float playTime, string guess)
    {
        LogEvent("IncorrectGuess", "word=" + readIndex + " playTime=" + playTime + " guess=" + guess);
    }

    /// <summary>
    /// The three clue types are joined with commas in the order given, each through its ToString,
    /// e.g. clues=WORD_WEB_SEARCH,WORD_NEWS_HINT,WORD_TWITTER_SEARCH.
    /// </summary>
    public static void LogWordSolved(int readIndex, float playTime, int incorrectGuesses,
        HintType clue1, HintType clue2, HintType clue3)
    {
        LogEvent("WordSolved", "word=" + readIndex + " playTime=" + playTime + " incorrect=" + incorrectGuesses
            + " clues=" + clue1 + "," + clue2 + "," + clue3);
    }

    /// <summary>
    /// nonPromptCount is logged under the key cluesShown, not under its own name.
    /// </summary>
    public static void LogClueSearched(HintType hint, int readIndex, int nonPromptCount)
    {
        LogEvent("ClueSearched", "hint=" + hint + " word=" + readIndex + " cluesShown=" + nonPromptCount);
    }

    public static void LogPuzzleSolved(float playTime, int incorrectGuesses, int cluesSearched, int hearts)
    {
        LogEvent("PuzzleSolved", "playTime=" + playTime + " incorrect=" + incorrectGuesses
            + " cluesSearched=" + cluesSearched + " hearts=" + hearts);
    }

    public static void LogOutOfHearts()
    {
        LogEvent("OutOfHearts", "");
    }

    public static void LogItemPurchase(string item, int cost, int balance)
    {
        LogEvent("ItemPurchase", "item=" + item + " cost=" + cost + " balance=" + balance);
    }

    public static void LogRmtTransaction(string productId, string price)
    {
        LogEvent("RmtTransaction", "product=" + productId + " price=" + price);
    }

    public static void LogRmtCancelled(string productId, string price)
    {
        LogEvent("RmtCancelled", "product=" + productId + " price=" + price);
    }

    /// <summary>
    /// The price is a string and is logged as given, without parsing or formatting.
    /// </summary>
    public static void LogRmtFailed(string productId, string price, string error)
    {
        LogEvent("RmtFailed", "product=" + productId + " price=" + price + " error=" + error);
    }

    public static void LogImageDownloadFailure(string url, string error)
    {
        LogEvent("ImageDownloadFailure", "url=" + url + " error=" + error);
    }

    public static void LogStoryPanel(int chapterIndex, string resourceName, float showTime)
    {
        LogEvent("StoryPanel", "chapter=" + chapterIndex + " name=" + resourceName + " showTime=" + showTime);
    }

    /// <summary>
    /// The caller's text becomes the whole values part, with Custom as the event name.
    /// </summary>
    public static void LogCustomEvent(string text)
    {
        LogEvent("Custom", text);
    }
}
