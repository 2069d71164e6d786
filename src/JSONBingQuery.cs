using System;
using System.Net;
using UnityEngine;

/// <summary>
/// Completion is flag-based: RespCallback only sets a flag, and the subclass polls CheckUpdate,
/// which runs MarkQueryEnd and then the callback.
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
	/// Only sets a flag; all callback work happens later in CheckUpdate.
	/// </summary>
	protected void RespCallback(IAsyncResult asynchronousResult)
	{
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
	/// </summary>
	protected void BeginQuery(string query, QueryType t, int count, int offset, string additionalParams = null)
	{
		mError = null;
		mResults = default(T);
		mResponseReceived = false;
	}
}
