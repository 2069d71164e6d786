/*
 * Abstract MonoBehaviour base for hint queries: subclasses report progress through isWorking and
 * shouldSendResults, and the completion delegate carries results, user params, query, error and
 * the request itself.
 */
using UnityEngine;

public abstract class JsonRequest : MonoBehaviour, HintRequest
{
	public PhraseWord AssociatedWord;

	public enum QueryStatus
	{
		UNINITIALIZED,
		WORKING,
		RESULTS_RECEIVED,
		NOTIFIED,
		DONE
	}

	public delegate void OnRequestComplete<T>(T results, object userParams, string query, string errorMsg, JsonRequest req);

	public abstract bool isWorking {
		get;
	}

	public abstract bool shouldSendResults {
		get;
	}

	public abstract void StopRequest();
	public abstract void NotifyCompletion ();
}
