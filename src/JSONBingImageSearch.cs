/*
 * Runs one image query through the generic request base, then picks a random unused result whose
 * type is jpeg, jpg or png and downloads its full image, its thumbnail, or both, into textures.
 * Initialize must come first, because it registers HandleImageResults as the base completion
 * callback. BeginQuery moves the state to SEARCHING, and Update then polls CheckUpdate each frame.
 * CheckUpdate calls MarkQueryEnd (state BUILDING_IMAGE, search callback) and then
 * HandleImageResults, which starts one download coroutine per requested image. Each coroutine
 * fills its DownloadedImage and calls UpdateImageBuildState, which sets DONE once every requested
 * image is finished.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// DisplayUrl is assigned only when a download attempt ends, whether it worked or failed;
/// UpdateImageBuildState reads a non-null DisplayUrl as "finished".
/// </summary>
public class DownloadedImage
{
	public Texture2D Image;
	public string DisplayUrl;
	public string Title;
}

public class JsonBingImageSearch : JsonBingQuery<Image_BingShell> 
{
	/// <summary>
	/// Moves INITIAL to SEARCHING (MarkQueryBegin), then to BUILDING_IMAGE (MarkQueryEnd or
	/// ProcessExistingResults), then to DONE on an error, on no usable result, or when the
	/// downloads end.
	/// </summary>
	enum WorkingState
	{
		INITIAL,
		SEARCHING,
		BUILDING_IMAGE,
		DONE
	}

	WorkingState mState;

	ImgSearchCompletedFunc mSearchComplete;
	ImageLoadedFunc mImageLoaded;
	object mFuncParams;
	bool mDownloadSource;
	bool mDownloadThumbnail;

	public int ResultCount;
	public DownloadedImage SourceImage;
	public DownloadedImage ThumbnailImage;

	public float ImageDlTimeout = 5.0f;
	public bool HadInternetError;
	public string ErrorString;

	/// <summary>
	/// Passes null user params to the base, so HandleImageResults is handed null for them; it
	/// resets both images so a new search never reports images left from the previous one.
	/// </summary>
	public void Initialize(ImgSearchCompletedFunc searchComplete, ImageLoadedFunc imgLoaded, object p, bool dlSource, bool dlThumbnail)
	{
		Initialize(HandleImageResults, null);
		mState = WorkingState.INITIAL;
		mDownloadSource = dlSource;
		mDownloadThumbnail = dlThumbnail;
		mSearchComplete = searchComplete;
		mImageLoaded = imgLoaded;
		mFuncParams = p;
		SourceImage = null;
		ThumbnailImage = null;
	}

	public override void StopRequest()
	{
	}

	/// <summary>
	/// mError here is either the request error stored by the response callback or the text set by
	/// an unsupported thumbnail format.
	/// </summary>
	public override void NotifyCompletion ()
	{
		if (mImageLoaded != null)
		{
			mImageLoaded(this, mFuncParams, mError);
		}
	}

	/// <summary>
	/// Stripped by length from content types before they are compared with jpeg, jpg or png.
	/// </summary>
	public static string PREFIX = "image/";

	public void BeginQuery(string query, int count, int offset)
	{
		BeginQuery(query, JsonBingQuery<Image_BingShell>.QueryType.Image, count, offset);
	}

	public void BeginQuery(string query, int count, int offset, BingImageFilter filters)
	{
		BeginQuery(query, JsonBingQuery<Image_BingShell>.QueryType.Image, count, offset, FormatFilters(filters));
	}

	protected override void MarkQueryBegin()
	{
		mState = WorkingState.SEARCHING;
	}

	/// <summary>
	/// Runs inside CheckUpdate before HandleImageResults, so the search callback sees the reply and
	/// any error but no chosen image yet.
	/// </summary>
	protected override void MarkQueryEnd()
	{
		mState = WorkingState.BUILDING_IMAGE;
		if (mSearchComplete != null)
		{
			mSearchComplete(this, mFuncParams, mError);
		}
	}

	/// <summary>
	/// Results are only ready once the state has left both SEARCHING and BUILDING_IMAGE, that is in
	/// INITIAL or DONE.
	/// </summary>
	public override bool shouldSendResults {
		get {
			return !isWorking;
		}
	}

	public override bool isWorking {
		get {
			return (mState == WorkingState.SEARCHING || mState == WorkingState.BUILDING_IMAGE);
		}
	}
	
	/// <summary>
	/// Each set flag appends its term in a fixed order, joined by '+', and the whole string is
	/// URL-escaped into an ImageFilters parameter; SIZE_SMALL with ASPECT_WIDE gives
	/// "Size:Small+Aspect:Wide" before escaping. DEFAULT returns null, so the query gets no extra
	/// parameter.
	/// </summary>
	protected string FormatFilters(BingImageFilter filters)
	{
		StringBuilder sb = new StringBuilder();
		bool first = true;

		if (filters == BingImageFilter.DEFAULT)
		{
			return null;
		}

		if ((filters & BingImageFilter.SIZE_SMALL) == BingImageFilter.SIZE_SMALL)
		{
			if (first)
			{
				first = false;
			}
			else
			{
				sb.Append("+");
			}
			sb.Append("Size:Small");
		}
		if ((filters & BingImageFilter.SIZE_MED) == BingImageFilter.SIZE_MED)
		{
			if (first)
			{
				first = false;
			}
			else
			{
				sb.Append("+");
			}
			sb.Append("Size:Medium");
		}
		if ((filters & BingImageFilter.SIZE_LARGE) == BingImageFilter.SIZE_LARGE)
		{
			if (first)
			{
				first = false;
			}
			else
			{
				sb.Append("+");
			}
			sb.Append("Size:Large");
		}

		if ((filters & BingImageFilter.ASPECT_SQUARE) == BingImageFilter.ASPECT_SQUARE)
		{
			if (first)
			{
				first = false;
			}
			else
			{
				sb.Append("+");
			}
			sb.Append("Aspect:Square");
		}
		if ((filters & BingImageFilter.ASPECT_WIDE) == BingImageFilter.ASPECT_WIDE)
		{
			if (first)
			{
				first = false;
			}
			else
			{
				sb.Append("+");
			}
			sb.Append("Aspect:Wide");
		}
		if ((filters & BingImageFilter.ASPECT_TALL) == BingImageFilter.ASPECT_TALL)
		{
			if (first)
			{
				first = false;
			}
			else
			{
				sb.Append("+");
			}
			sb.Append("Aspect:Tall");
		}

		if ((filters & BingImageFilter.COLOR) == BingImageFilter.COLOR)
		{
			if (first)
			{
				first = false;
			}
			else
			{
				sb.Append("+");
			}
			sb.Append("Color:Color");
		}
		if ((filters & BingImageFilter.MONOCHROME) == BingImageFilter.MONOCHROME)
		{
			if (first)
			{
				first = false;
			}
			else
			{
				sb.Append("+");
			}
			sb.Append("Color:Monochrome");
		}

		if ((filters & BingImageFilter.STYLE_PHOTO) == BingImageFilter.STYLE_PHOTO)
		{
			if (first)
			{
				first = false;
			}
			else
			{
				sb.Append("+");
			}
			sb.Append("Style:Photo");
		}
		if ((filters & BingImageFilter.STYLE_GRAPHIC) == BingImageFilter.STYLE_GRAPHIC)
		{
			if (first)
			{
				first = false;
			}
			else
			{
				sb.Append("+");
			}
			sb.Append("Style:Graphics");
		}

		return string.Format("&ImageFilters='{0}'", WWW.EscapeURL(sb.ToString()));
	}

	/// <summary>
	/// Polling stops as soon as MarkQueryEnd leaves SEARCHING, so CheckUpdate hands a reply to
	/// HandleImageResults at most once per query.
	/// </summary>
	void Update()
	{
		if (mState == WorkingState.SEARCHING)
		{
			CheckUpdate();
		}
	}

	/// <summary>
	/// Uses a reply that is already held, with no network query; since chosen results get Used set,
	/// repeated calls on the same shell pick different results until none are left.
	/// </summary>
	public void ProcessExistingResults(Image_BingShell results)
	{
		mState = WorkingState.BUILDING_IMAGE;
		HandleImageResults(results, null, null, null, null);
	}

	protected void HandleImageResults(Image_BingShell results, object userParams, string query, string errorMsg, JsonRequest req)
	{
		// A request error ends the search at once; the image callback gets the message directly
		// rather than through mError.
		if (errorMsg != null)
		{
			mState = WorkingState.DONE;
			ErrorDialog.instance.ErrorString = errorMsg;
			if (mImageLoaded != null)
			{
				mImageLoaded(this, mFuncParams, errorMsg);
			}
			return;
		}

		ResultCount = results.d.results.Length;
		// No results ends the search as a failed download does: the error image, HadInternetError
		// and ErrorString, with no error passed to the image callback.
		if (ResultCount <= 0)
		{
			SourceImage = new DownloadedImage();
			SourceImage.Image = GetErrorImage();
			HadInternetError = true;
			ErrorString = "No results";
			Debug.LogWarning(ErrorString);
			mState = WorkingState.DONE;
			return;
		}

		string prefix = PREFIX;
		int chosenImage = -1;
		List<int> validIndices = new List<int>();

		// Candidates are gathered only when some download is requested; otherwise the list stays
		// empty and the search ends with the "No valid image formats" text.
		if (mDownloadSource || mDownloadThumbnail)
		{
			for (int i = 0; i < results.d.results.Length; i++)
			{
				Image_BingResults r = results.d.results[i];
				if (!r.Used)
				{
					if (r.IsValidContentType(prefix))
					{
						validIndices.Add(i);
					}
				}
			}
		}

		if (validIndices.Count > 0)
		{
			// Random.Range with ints excludes the upper bound, so valid indices [2, 5, 7] give
			// Range(0, 3) and any of the three; the logged number is the index in the full results
			// array.
			chosenImage = validIndices[UnityEngine.Random.Range(0, validIndices.Count)];
			Debug.Log(string.Format("Image search selecting result {0} of {1} available", chosenImage, validIndices.Count));
		}

		if (chosenImage < 0)
		{
			ErrorDialog.instance.ErrorString = string.Format("No valid image formats", results.d.results.Length);
			mState = WorkingState.DONE;
			return;
		}

		Image_BingResults bi = results.d.results[chosenImage];

		// jpeg and jpg load as RGB24 and png as ARGB32; Alpha8 is only a placeholder that the
		// assert checks was replaced. int.Parse throws if Width or Height is not a whole number.
		if (mDownloadSource)
		{
			string contentType = bi.ContentType.Substring(prefix.Length);
			TextureFormat format = TextureFormat.Alpha8;

			int width = int.Parse(bi.Width);
			int height = int.Parse(bi.Height);

			if (contentType == "jpeg" || contentType == "jpg")
			{
				format = TextureFormat.RGB24;
			}
			else if (contentType == "png")
			{
				format = TextureFormat.ARGB32;
			}
			else
			{
				ErrorDialog.instance.ErrorString = string.Format("Unexpected image format {0}", contentType);
				format = TextureFormat.ARGB32;
			}

			SourceImage = new DownloadedImage();
			SourceImage.Title = bi.Title;

			Asserts.Assert(format != TextureFormat.Alpha8);
			// Marked used before the download starts, so later selections from the same shell skip
			// it even if the download fails.
			bi.Used = true;
			StartCoroutine(CreateImageAtAddress(width, height, bi.MediaUrl, format, ImageDlTimeout, SourceImage, bi.DisplayUrl));
		}

		// Here only jpeg and jpg map to RGB24; any other type, png included, sets mError, which
		// NotifyCompletion later passes on, and falls back to ARGB32.
		if (mDownloadThumbnail)
		{
			Image_BingThumbnail t = bi.Thumbnail;
			string contentType = t.ContentType.Substring(prefix.Length);
			TextureFormat format = TextureFormat.Alpha8;

			int width = int.Parse(t.Width);
			int height = int.Parse(t.Height);

			if (contentType == "jpeg" || contentType == "jpg")
			{
				format = TextureFormat.RGB24;
			}
			else
			{
				mError = string.Format("Unexpected image format {0}", contentType);
				ErrorDialog.instance.ErrorString = mError;
				format = TextureFormat.ARGB32;
			}

			ThumbnailImage = new DownloadedImage();
			ThumbnailImage.Title = bi.Title;

			Asserts.Assert(format != TextureFormat.Alpha8);
			bi.Used = true;
			// The thumbnail takes the parent result's DisplayUrl, since the thumbnail record has
			// none of its own.
			StartCoroutine(CreateImageAtAddress(width, height, t.MediaUrl, format, ImageDlTimeout, ThumbnailImage, bi.DisplayUrl));
		}
	}

	/// <summary>
	/// The texture is made at the reported size before the download, and LoadImageIntoTexture
	/// replaces its size and pixels on success. The loop waits one frame at a time until the
	/// download ends or Time.time passes the deadline: with a timeout of 5 started at 10 s, it
	/// gives up once Time.time reaches 15. On timeout or error the shared error texture is used,
	/// HadInternetError is set, and ErrorString becomes "Timed Out" or the download's error text.
	/// </summary>
	protected IEnumerator CreateImageAtAddress(int width, int height, string url, TextureFormat format, float timeout, DownloadedImage img, string displayUrl)
	{
		float stop = Time.time + timeout;
		WWW imageWww = new WWW(url);
		float startTime = Time.time;
		float t = 0.0f;

		img.Image = new Texture2D(width, height, format, false);
		while(!imageWww.isDone && stop > Time.time)
		{
			t += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		bool iwDone = imageWww.isDone;
		string iwError = imageWww.error;
		Debug.Log(string.Format("Image download took {0} with timeout {1}", t, timeout));

		if (!iwDone || !string.IsNullOrEmpty(iwError))
		{
			imageWww.Dispose();
			img.Image = GetErrorImage();
			HadInternetError = true;
			if (!iwDone)
			{
				Debug.LogWarning("Image download timed out");
				ErrorString = "Timed Out";
			}
			else
			{
				Debug.LogWarning(iwError);
				ErrorString = iwError;
			}
		}
		else
		{
			imageWww.LoadImageIntoTexture(img.Image);
			DebugPrint(string.Format("Time to download {0}x{1} image: {2}", img.Image.width, img.Image.height, Time.time - startTime));
		}
		// Set on both paths because UpdateImageBuildState uses it as the finished mark.
		img.DisplayUrl = displayUrl;

		UpdateImageBuildState();
	}

	public Texture2D GetErrorImage()
	{
		return HintFactory.instance.ImageDownloadErrorTex;
	}

	/// <summary>
	/// Both downloads call this, so whichever of them finishes last is the one that sets DONE.
	/// </summary>
	protected void UpdateImageBuildState()
	{
		bool done = true;
		if (mDownloadSource)
		{
			if (SourceImage == null || SourceImage.DisplayUrl == null)
			{
				done = false;
			}
		}

		if (mDownloadThumbnail)
		{
			if (ThumbnailImage == null || ThumbnailImage.DisplayUrl == null)
			{
				done = false;
			}
		}

		if (done)
		{
			mState = WorkingState.DONE;
		}
	}
}
