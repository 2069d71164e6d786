/// <summary>
/// Data shapes for a web search reply: each result carries its title, description and URLs, plus
/// underscore-prefixed fields kept beside them.
/// </summary>
public class Web_BingResults
{
	public string ID;
	public string Title;
	public string Description;
	public string DisplayUrl;
	public string Url;
	public string HiddenUrl;
	
	public float _Relevance;
	public string _LowerDescription;
	public int _OriginalIndex;
	public bool _Used;
}

public class Web_BingResultsData
{
	public Web_BingResults[] results;
}

public class Web_BingShell
{
	public Web_BingResultsData d;
}
