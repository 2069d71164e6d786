using UnityEngine;
using System.Collections;

/// <summary>
/// Inheritors represent objects which can be explicitly requested to be asynchronously loaded into memory.
/// This can reduce the lag when jumping into the level from the menu.
/// </summary>
public abstract class LazyLoadResource : MonoBehaviour {

	public enum LState { UNLOADED = 0, IN_PROGRESS = 1, COMPLETE = 2 }
	
	protected bool mUrgent = false;
	protected LState mLoadState = LState.UNLOADED;
	
	public bool Urgent { get { return mUrgent; } set { mUrgent = value; } }
	
	public LState LoadState { get { return mLoadState; } }
	
	
	/// <summary>
	/// Only an UNLOADED resource starts a load. Calls made while the load is in progress or after
	/// it has finished do nothing, so InternalLoad runs at most once through this entry point.
	/// </summary>
	public void LazyLoad() {
		if (mLoadState != LState.UNLOADED) {
			return;
		}
		StartCoroutine(PerformLoad());
	}
	
	/// <summary>
	/// The state is set to IN_PROGRESS before the start message goes out and to COMPLETE only after
	/// InternalLoad has fully finished. Listeners and WaitForLoadCompletion depend on this order.
	/// </summary>
	public virtual IEnumerator PerformLoad() {
		Asserts.Assert(mLoadState == LState.UNLOADED);
		
		mLoadState = LState.IN_PROGRESS;
		new MessageLazyLoadStart(this);
		yield return(StartCoroutine(InternalLoad()));
		mLoadState = LState.COMPLETE;
		new MessageLazyLoadEnd(this);
	}
	
	protected abstract IEnumerator InternalLoad();
	
	/// <summary>
	/// Checks once per frame end. It returns at once if already COMPLETE, and it never finishes if
	/// no load is ever started.
	/// </summary>
	public virtual IEnumerator WaitForLoadCompletion() {
		while(mLoadState != LState.COMPLETE) {
			yield return(new WaitForEndOfFrame());
		}
	}
}
