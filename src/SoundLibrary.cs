/*
 * Keeps a name-to-SoundGroup dictionary built in Start from the ResourceList array, and serves
 * clips, ducking settings and per-group flags through it. Loading goes through the
 * LazyLoadResource base: InternalLoad loads each group's clips, yielding a frame between groups
 * unless Urgent, then creates MessageSoundsLoaded. The editing methods replace ResourceList with a
 * copied array, and their changes do not reach the dictionary until BuildResourceDictionary runs
 * again.
 */
#define _DEBUG

using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class SoundLibrary : LazyLoadResource {
	public string ResourceDirectoryName = "Audio"; // relative to assets
	protected Dictionary<string, SoundGroup> mResources;
	public SoundResource[] ResourceList;

	private void Start () {
		BuildResourceDictionary();
	}
	
	/// <summary>
	/// Setting Urgent makes InternalLoad skip its per-group frame waits; with lazyLoad true, any
	/// Urgent value already set is kept.
	/// </summary>
	public void LoadAllClips(bool lazyLoad) {
		if (!lazyLoad) {
			Urgent = true;
		}
		LazyLoad();
	}
	
	public void UnloadAllClips() {
		// Clip references are dropped group by group; this must not run while a load is in
		// progress.
		Asserts.Assert(mLoadState != LState.IN_PROGRESS);
		foreach (SoundGroup group in mResources.Values) {
			group.Resource.ClipResources = null;
		}
		new MessageSoundsUnloaded();
	}
	
	public void LoadResourceClips(string resourceName) {
		// A null dictionary means BuildResourceDictionary has not run; unknown names are ignored.
		if ( mResources == null ) {
			Debug.LogError("Cannot load clips when resource dictionary is unbuilt");
			return;
		}
		SoundGroup group = GetGroup(resourceName);
		if ( group != null && group.Resource != null ) {
			group.Resource.LoadClips();
		}
	}
	
	protected override IEnumerator InternalLoad() {
		foreach (SoundGroup group in mResources.Values) {
			group.Resource.LoadClips();
			// Waiting for end of frame spreads loading across frames, and urgent loads do it all
			// at once.
			if (!Urgent) {
				yield return new WaitForEndOfFrame();
			}
		}
		new MessageSoundsLoaded();
	}

	protected void BuildResourceDictionary() {
		// A null list gives an empty dictionary. Dictionary.Add throws on a repeated lookupName,
		// so names must be unique.
		int listCount = ( ResourceList == null ) ? 0 : ResourceList.Length;
		mResources = new Dictionary<string, SoundGroup>(listCount);
		if (listCount == 0) {
			return;
		}
		for ( int i = 0; i < listCount; ++i ) {
			mResources.Add(ResourceList[i].lookupName, new SoundGroup(ResourceList[i]));
		}
	}
	
	/// <summary>
	/// Editor only: checks each resource against the files in its filePath directory, sorted by
	/// name, and logs Valid! only if all pass.
	/// </summary>
	public void ValidateAllClips() {
		if (!Application.isEditor) {
			return;
		}
		
		if (ResourceList == null) {
			Debug.LogWarning("No resources to validate");
			return;
		}
		
		bool allValid = true;
		foreach (SoundResource resource in ResourceList) {
			DirectoryInfo directory = new DirectoryInfo(resource.filePath);
			FileInfo[] files = directory.GetFiles();
			Array.Sort(files, delegate(FileInfo x, FileInfo y) 
				{ return string.Compare(x.Name, y.Name); }
			);
			allValid &= resource.Validate(files);
		}
		if (allValid) {
			Debug.Log("Valid!");
		}
	}
	
	/// <summary>
	/// Prefers the serialized list and falls back to the dictionary's count.
	/// </summary>
	public int ResourceCount {
		get {
			if ( ResourceList != null ) {
				return ResourceList.Length;
			}
			if ( mResources != null ) {
				return mResources.Count;
			}
			return 0;
		}
	}
	
	public AudioClip GetClip(string resourceName, int ndx) {
		SoundResource resource = GetResource(resourceName);
		return ( resource != null ) ? resource.GetClip(ndx) : null;
	}
	
	/// <summary>
	/// All three outputs stay -1 unless the group exists and has AutoDuck set.
	/// </summary>
	public bool AutoDuck(string resourceName, out float duckTime, out float duckFadeInTime, out float duckVolume) {
		duckTime = -1;
		duckFadeInTime = -1;
		duckVolume = -1;
		if ( mResources == null ) {
			return false;
		}
		SoundGroup soundGroup;
		if ( mResources.TryGetValue(resourceName, out soundGroup ) ) {
			if ( soundGroup.Resource.AutoDuck ) {
				duckTime = soundGroup.Resource.DuckTime;
				duckFadeInTime = soundGroup.Resource.DuckFadeInTime;
				duckVolume = soundGroup.Resource.DuckVolume;
				return true;
			}
		}
		return false;
	}
	
	public AudioClip GrabClip(string resourceName) {
		if ( mResources == null ) {
			return null;
		}
		SoundGroup soundGroup;
		mResources.TryGetValue(resourceName, out soundGroup );
		if (soundGroup == null) {
			Debug.LogWarning("Could not find clip for group " + resourceName);
			return null;
		}
		return soundGroup.Grab;
	}
	
	/// <summary>
	/// Same lookup as GrabClip, but silent when the name is missing.
	/// </summary>
	public AudioClip GrabClipNoTiming(string resourceName) {
		if ( mResources == null ) {
			return null;
		}
		SoundGroup soundGroup;
		mResources.TryGetValue(resourceName, out soundGroup );
		if (soundGroup == null) {
			return null;
		}
		return soundGroup.GrabNoTiming;
	}
	
	public AudioClip GrabFirstClipNoTiming(string resourceName) {
		if ( mResources == null ) {
			return null;
		}
		SoundGroup soundGroup;
		mResources.TryGetValue(resourceName, out soundGroup );
		if (soundGroup == null) {
			Debug.LogWarning("Could not find clip for group " + resourceName);
			return null;
		}
		return soundGroup.GrabFirstNoTiming;
	}

	/// <summary>
	/// When the dictionary is unbuilt, falls back to a linear search of ResourceList by lookupName.
	/// </summary>
	public SoundResource GetResource(string resourceName) {
		if ( mResources != null ) {
			SoundGroup soundGroup;
			mResources.TryGetValue(resourceName, out soundGroup );
			if (soundGroup == null) {
				Debug.LogWarning("Could not find clip for group " + resourceName);
				return null;
			}
			return soundGroup.Resource;
		}
		if ( ResourceList != null ) {
			foreach ( SoundResource resource in ResourceList ) {
				if ( resource.lookupName == resourceName ) {
					return resource;
				}
			}
		}
		return null;
	}

	public SoundGroup GetGroup(string resourceName) {
		SoundGroup soundGroup = null;
		if ( mResources != null ) {
			mResources.TryGetValue(resourceName, out soundGroup );
		}
		return soundGroup;
	}

	public int GetResourceIndex(string resourceName) {
		if ( ResourceList != null ) {
			for ( int i = 0; i < ResourceList.Length; ++i ) {
				SoundResource resource = ResourceList[i];
				if ( resource.lookupName == resourceName ) {
					return i;
				}
			}
		}
		return -1;
	}
	
	/// <summary>
	/// ManualFirst lives on the group; these three methods ignore unknown names, and
	/// IsManualFirstSet returns false for them.
	/// </summary>
	public void SetManualFirst(string resourceName) {
		SoundGroup soundGroup = GetGroup(resourceName);
		if (soundGroup != null) {
			soundGroup.ManualFirst = true;
		}
	}
	public void ClearManualFirst(string resourceName) {
		SoundGroup soundGroup = GetGroup(resourceName);
		if (soundGroup != null) {
			soundGroup.ManualFirst = false;
		}
	}
	public bool IsManualFirstSet(string resourceName) {
		SoundGroup soundGroup = GetGroup(resourceName);
		if (soundGroup != null) {
			return soundGroup.ManualFirst;
		}
		return false;
	}
	
	public void ValidateNoneNull(SoundResource[] res) {
		Asserts.Assert(res != null);
		for (int j = 0; j < res.Length; ++j) {
			Asserts.Assert(res[j] != null);
		}
	}

	/// <summary>
	/// Copies into a one-larger array with a new one-clip resource after insertAfterIndex. The
	/// default appends, and -1 inserts at the front. With 3 entries and index 1, entries 0 and 1
	/// stay, the new one goes to 2 and the old entry 2 moves to 3. A null list is replaced by an
	/// empty one only in the editor outside play mode.
	/// </summary>
	public void AddResource(int insertAfterIndex = int.MaxValue, string startingName = "Empty" ) {
		if ( ResourceList == null ) {
			if ( Application.isEditor && !Application.isPlaying ) {
				ResourceList = new SoundResource[0];
			} else {
				Debug.LogError("Cannot add with empty resource list");
				return;
			}
		}
		// With an empty list this clamps to -1, so the new entry lands at index 0.
		insertAfterIndex = Mathf.Min(ResourceList.Length - 1, insertAfterIndex); // clamp if too big
		SoundResource[] newList = new SoundResource[ResourceList.Length + 1];
		Asserts.Assert(insertAfterIndex < ResourceList.Length);
		Asserts.Assert(insertAfterIndex >= -1);
		for ( int i = 0; i <= insertAfterIndex; ++i ) {
			newList[i] = ResourceList[i];
		}
		newList[insertAfterIndex + 1] = new SoundResource();
		newList[insertAfterIndex + 1].name = startingName;
		newList[insertAfterIndex + 1].clipCount = 1;
		for ( int i = insertAfterIndex + 1; i < ResourceList.Length; ++i ) {
			newList[i + 1] = ResourceList[i];
		}
		
		ValidateNoneNull(newList);
		ResourceList = newList;
	}
	/// <summary>
	/// Copies all but removeIndex into a one-smaller array, shifting later entries down by one; an
	/// out-of-range index logs a warning and returns false.
	/// </summary>
	public bool RemoveResource(int removeIndex) {
		if ( ResourceList == null ) {
			Debug.LogError("Cannot remove with empty resource list");
			return false;
		}
		if ( removeIndex < 0 || removeIndex >= ResourceList.Length ) {
			Debug.LogWarning("No clip at index " + removeIndex );
			return false;
		}
		SoundResource[] newList = new SoundResource[ResourceList.Length - 1];
		for ( int i = 0; i < removeIndex; ++i ) {
			newList[i] = ResourceList[i];
		}
		for ( int i = removeIndex + 1; i < ResourceList.Length; ++i ) {
			newList[i-1] = ResourceList[i];
		}
		ValidateNoneNull(newList);

		ResourceList = newList;
		return true;
	}
	/// <summary>
	/// Removes only the first entry whose lookupName matches.
	/// </summary>
	public bool RemoveResource(string clipName) {
		if ( ResourceList == null ) {
			Debug.LogError("Cannot remove with empty resource list");
			return false;
		}
		int ndx = GetResourceIndex(clipName);
		if ( ndx >= 0 ) {
			return RemoveResource(ndx);
		}
		return false;
	}
	public void RenameClip(int clipIndex, string newName) {
		if ( ResourceList == null ) {
			Debug.LogError("Cannot rename with empty resource list");
			return;
		}
		if ( clipIndex < 0 || clipIndex >= ResourceList.Length ) {
			Debug.LogWarning("No clip at index " + clipIndex );
			return;
		}
		SoundResource clip = ResourceList[clipIndex];
		clip.name = newName;
	}
	public void SetClipCount(int clipIndex, int count) {
		if ( ResourceList == null ) {
			Debug.LogError("Cannot rename with empty resource list");
			return;
		}
		if ( clipIndex < 0 || clipIndex >= ResourceList.Length ) {
			Debug.LogWarning("No clip at index " + clipIndex );
			return;
		}
		SoundResource clip = ResourceList[clipIndex];
		clip.clipCount = count;
	}
}
