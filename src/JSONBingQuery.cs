using System;
using System.IO;
using System.Net;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Completion is flag-based: RespCallback only stores the response and sets a flag, and the
/// subclass polls CheckUpdate, which runs MarkQueryEnd and then the callback.
/// </summary>
public abstract class JsonBingQuery<T> : JsonRequest
{
	private class BingCallbackParams
	{
		public WebRequest Request;
		public string Text;

		public BingCallbackParams(WebRequest req)
		{
			Request = req;
			Text = null;
		}
	}
	
	public enum QueryType
	{
		Web,
		Image,
		News
	}

	protected JsonBingQuery()
	{}

	protected JsonRequest.OnRequestComplete<T> mOnComplete;
	private object mOnCompleteParams;
	protected string mQuery;
	protected T mResults;
	protected string mError;
	protected bool mResponseReceived;

	protected float StartTime;

	// The result classes use public fields, which System.Text.Json skips unless asked.
	private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { IncludeFields = true };

	public T GetResults()
	{
		return mResults;
	}

	public string Query {
		get
		{
			return mQuery;
		}
	}

	protected abstract void MarkQueryBegin();
	protected abstract void MarkQueryEnd();

	/// <summary>
	/// Only stores the parsed body (or the error) and sets a flag; all callback work happens later
	/// in CheckUpdate.
	/// </summary>
	protected void RespCallback(IAsyncResult asynchronousResult)
	{
		BingCallbackParams p = (BingCallbackParams)asynchronousResult.AsyncState;
		try
		{
			using (WebResponse response = p.Request.EndGetResponse(asynchronousResult))
			using (StreamReader reader = new StreamReader(response.GetResponseStream()))
			{
				p.Text = reader.ReadToEnd();
			}
			mResults = JsonSerializer.Deserialize<T>(p.Text, JsonOptions);
		}
		catch (Exception e)
		{
			mError = e.Message;
		}
		mResponseReceived = true;
	}

	protected void DebugPrint(string s)
	{
		if (ErrorDialog.Www)
		{
			Debug.Log(s);
		}
	}

	protected bool CheckUpdate()
	{
		if (mResponseReceived)
		{
			DebugPrint("Time to query bing: " + (Time.time - StartTime));
			MarkQueryEnd();
			if (mOnComplete != null)
			{
				mOnComplete(mResults, mOnCompleteParams, mQuery, mError, this);
			}
			// Cleared after the callbacks, so each response is reported exactly once.
			mResponseReceived = false;
			return true;
		}

		return false;
	}

	protected virtual void Initialize(JsonRequest.OnRequestComplete<T> onComplete, object onCompleteParams)
	{
		mOnComplete = onComplete;
		mOnCompleteParams = onCompleteParams;
	}

	/// <summary>
	/// Clears the previous error, results and flag so they cannot leak into the next completion.
	/// The search goes to the address in GAME_IMAGE_SEARCH_URL (default this machine, port 5071).
	/// </summary>
	protected void BeginQuery(string query, QueryType t, int count, int offset, string additionalParams = null)
	{
		mError = null;
		mResults = default(T);
		mResponseReceived = false;
		mQuery = query;
		StartTime = Time.time;
		MarkQueryBegin();

		string address = Environment.GetEnvironmentVariable("GAME_IMAGE_SEARCH_URL") ?? "http://127.0.0.1:5071/";
		string url = string.Format("{0}/{1}?Query='{2}'&$top={3}&$skip={4}&$format=json{5}", address.TrimEnd('/'), t, Uri.EscapeDataString(query), count, offset, additionalParams);
		BingCallbackParams p = new BingCallbackParams(WebRequest.Create(url));
		p.Request.BeginGetResponse(RespCallback, p);
	}
}
