/*
 * Shared base for text-style web hints, adding body text, the full result list and word lists for
 * the title and body.
 */
using UnityEngine;

public abstract class WebHintResult : HintResult
{
    public string Body;
    public Web_BingResults[] AllResults;
	
	public DisplayableWord[] TitleWords = null;
    public DisplayableWord[] BodyWords = null;

    /// <summary>
    /// False when AllResults is null; true once any entry has _Used unset.
    /// </summary>
    public bool HasUnusedResults
    {
        get
        {
            if (AllResults == null)
            {
                return false;
            }
            foreach (Web_BingResults r in AllResults)
            {
                if (r._Used == false)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
