/*
 * Plain data shapes for an image search reply: a shell wraps a results array, each result carries
 * its own thumbnail record, sizes arrive as strings, and Used marks results already taken.
 */
using UnityEngine;


public class Image_BingThumbnail
{
	public string MediaUrl;
	public string ContentType;
	public string Width;
	public string Height;
	public string FileSize;
}

public class Image_BingResults
{
	public string ID;
	public string Title;
	public string MediaUrl;
	public string SourceUrl;
	public string DisplayUrl;
	public string HiddenUrl;
	public string Width;
	public string Height;
	public string FileSize;
	public string ContentType;
	public bool Used;
	public Image_BingThumbnail Thumbnail;
	
	public Image_BingResults()
	{
	}

	public bool IsValidContentType(string prefix)
	{
		// The prefix is skipped by its length, not compared; with "image/" and "image/png" this
		// leaves "png" and returns true.
		string ct = ContentType.Substring(prefix.Length);
		return (ct == "jpeg" || ct == "jpg" || ct == "png");
	}
}

public class Image_BingResultsData
{
	public Image_BingResults[] results;
}

public class Image_BingShell
{
	public Image_BingResultsData d;
	public string ErrorString;

	public Image_BingShell()
	{
	}
}
