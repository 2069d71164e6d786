/*
 * SoundResource describes a set of numbered clips loaded from Resources under Audio. It has an
 * optional special "First" clip stored after the numbered ones, plus repeat-delay and ducking
 * settings. SoundGroup tracks the last play time of one resource. Through Grab it picks the first
 * clip, the next clip from a ChooseElimination, or nothing while the repeat delay is still
 * running. SoundGroupWatcher holds a SoundGroup and caches whether it was played within
 * FirstRepeatDelay, recomputing that at most once per frame because LateUpdate raises the flag
 * again.
 */
using UnityEngine;

public class SoundGroupWatcher : MonoBehaviour
{
  protected bool   mRequiresUpdate = false;
  
  public SoundGroup Sounds;
  public float FirstClipLength = 0f;
  public float SecondaryClipLength = 0f;
  
  //---------- Properties ---------------//
  public bool RequiresUpdateFlagged 
  { 
    get { return mRequiresUpdate; }
    set { mRequiresUpdate = value; }
  }
 
  //---------- Unity Methods ---------------//
  void Start()
  {
    mRequiresUpdate = true;
  }

  void LateUpdate()
  {
    mRequiresUpdate = true;
  }
  
  //-------------- SoundGroup Methods -------------------//
  public float ExpectedClipLength
	{
		get
		{
			return 0;
		}
	}
  
	private bool mInUse;

  public bool inUse
  {
    get
    {
      if (mRequiresUpdate)
      {
        // The value is recomputed only when flagged, so it stays fixed within a frame. Example:
        // LastPlay 10, time 10.5 and FirstRepeatDelay 1 mean the group is in use, so TileSoundTime
        // gives SecondaryClipLength.
        mInUse = Sounds.SecondsSince(Time.time) < Sounds.Resource.FirstRepeatDelay;
        mRequiresUpdate = false;
								
      }
      return mInUse;
    }
  }
	public float TileSoundTime
	{
		get
		{
			return inUse ? SecondaryClipLength : FirstClipLength;
		}
	}
}
[System.Serializable]
public class SoundResource
{
  public AudioClip[] ClipResources; // all clips for this resource
  public ChooseElimination Chooser;
	
  public string name;
  public string alias;

  /// <summary>
  /// clipCount counts only the numbered clips; the first clip sits at index clipCount, so the
  /// arrays are sized totalClips = clipCount + 1.
  /// </summary>
  public int clipCount;     // indexed clips in AudioClips
  public string DirectoryName;

  public float RepeatDelay;

  public bool HasSpecialFirst;
  public float FirstRepeatDelay;

  public bool AutoDuck;
  public float DuckTime = -1f;
  public float DuckFadeInTime = -1f;
  public float DuckVolume = -1f;
	
  public bool EditorShow = true;

  public SoundResource() 
  { 
    name = "Empty"; 
    clipCount = 1;
  }

  public string lookupName
  {
    get { return string.IsNullOrEmpty(alias) ? name : alias; }
  }
	
  public bool hasDelay
  {
    get {  return RepeatDelay >= 0f; } // negative numbers are a clear way to turn it off
  }
  public bool ManualFirstReset
  {
    get { return FirstRepeatDelay < 0; }
  }
  public bool AutoFirstReset
  {
    get { return FirstRepeatDelay >= 0; }
  }
	
  /// <summary>
  /// With auto reset (FirstRepeatDelay &gt;= 0), the first clip is chosen once more than
  /// FirstRepeatDelay seconds have passed; otherwise the caller's flag decides. For example, with a
  /// delay of 5, 6 s gives true and 3 s returns firstSet.
  /// </summary>
  public bool UseFirst(float tSecs, bool firstSet)
  {
    if (HasSpecialFirst)
    {
      if (AutoFirstReset && tSecs > FirstRepeatDelay)
      {
        return true;
      }
      else
      {
        return firstSet ; // manual first reset is the only way it will return true
      }
    }
    return false;
  }

  public string[] allNames
  {
    get
    {
      if (string.IsNullOrEmpty(name))
      {
        return new string[0];
      }
      // A single clip uses the bare name, and more clips get an index suffix: "Hit" with clipCount
      // 3 gives Hit0, Hit1 and Hit2.
      if (clipCount <= 1)
      {
        return new string[]{name};
      }
      string[] names = new string[clipCount];
      for (int i = 0; i < clipCount; i++)
      {
        names[i] = name + i;
      }
      return names;
    }
  }
  public string firstName 
  {
    get
    {
      if (!HasSpecialFirst)
      {
        return string.Empty;
      }
      return name + "First";
    }
  }
  public string filePath
  {
    get
    {
      if (string.IsNullOrEmpty(DirectoryName))
      {
        return ".\\Assets\\Resources\\Audio";
      }
      return ".\\Assets\\Resources\\Audio\\" + DirectoryName;
    }
  }
  public AudioClip firstClip 
  {
    get
    {
      if (HasSpecialFirst && ClipResources != null)
      {
        return ClipResources[clipCount];
      }
      return null;
    }
  }
  public int totalClips
  {
    get { return clipCount + 1; }
  }
  public bool Validate(System.IO.FileInfo[] files)
  {
    if (string.IsNullOrEmpty(name))
    {
      Debug.LogError("Cannot validate sound resource when resource is not named");
      return false;
    }
    if (files == null)
    {
      Debug.LogWarning("No files to perform validation");
      return false;
    }
    bool status = true;
    string[] validation = allNames;

    int validNameIdx;
    // Validate expects files sorted by name and scans forward once, matching each expected name as
    // a prefix of a file name at or after the previous match. If the scan runs off the end, the
    // break leaves validNameIdx on the unmatched name, and the loop at the end reports it and
    // every later name as missing.
    int fileNdx = 0; // remember file index since they are sorted
    
    for (validNameIdx = 0; validNameIdx < validation.Length; ++validNameIdx)
    {
      int n_length = validation[validNameIdx].Length;
      for (; fileNdx < files.Length; ++fileNdx)
      {
        if ((files[fileNdx].Name.Length >= n_length) && 
        (validation[validNameIdx] == files[fileNdx].Name.Substring(0, n_length)))
        {
          break;
        }
      }
      if (fileNdx >= files.Length)
      {
        break; // q.e.d., we're done
      }
    }
    
    if (HasSpecialFirst)
    {
      bool found = false;
      string f_name = firstName;
      int f_length = f_name.Length;
      // The first-clip search continues from the last match, so its file must sort after the
      // numbered files.
      for (; fileNdx < files.Length; ++fileNdx)
      {
        if ((files[fileNdx].Name.Length >= f_length) && 
        (f_name == files[fileNdx].Name.Substring(0, f_length)))
        {
          found = true;
          break;
        }
      }
      if (!found)
      {
        Debug.LogError("Failed to find FIRST file for SoundResource \"" + f_name + "\"");
        status = false;
      }
    }
    
    for (; validNameIdx < validation.Length; ++validNameIdx)
    {
      Debug.LogError("Failed to find file for SoundResource \"" + validation[validNameIdx] + "\"");
      status = false;
    }

    return status;
  }
  public void LoadClips()
  {
    if (string.IsNullOrEmpty(name))
    {
      Debug.LogError("Cannot load clips for sound resource when resource is not named");
      return;
    }
    if (clipCount <= 0)
    {
      ClipResources = new AudioClip[0];
      return;
    }
    // Clips that are already loaded are kept, and nothing is reloaded.
    if (ClipResources != null && ClipResources.Length > 0)
    {
      return;
    }
    // The numbered clips fill indices 0 to clipCount-1. The last slot is filled only when
    // HasSpecialFirst is set and stays null otherwise.
    ClipResources = new AudioClip[totalClips];
    string[] names = allNames;
    for (int i = 0; i < clipCount; ++i)
    {
      ClipResources[i] = LoadAudioClipResource(names[i]);
    }
    if (HasSpecialFirst)
    {
      ClipResources[clipCount] = LoadAudioClipResource(firstName);
    }
    if (clipCount > 1)
    {
      // A chooser exists only with more than one clip; otherwise NextClip falls back to index 0.
      Chooser = new ChooseElimination(clipCount);
    }
  }
	
  public AudioClip GetClip(int clipIndex)
  {
    if (ClipResources == null)
    {
      return null;
    }
    return ClipResources[clipIndex];
  }
  public AudioClip NextClip()
  {
    if (Chooser != null)
    {
      int clipIndex;
      Chooser.Choose(out clipIndex);
      return ClipResources[clipIndex];
    }
    else if (ClipResources != null && ClipResources.Length > 0)
    {
      return ClipResources[0]; // default to the one
    }
    return null;  // no chooser, no resources available
  }
  public string ResourcePath(string filename)
  {
    if (string.IsNullOrEmpty(DirectoryName))
    {
      // Resources.Load paths use forward slashes and no file extension, unlike the editor folder
      // path that filePath returns.
      return "Audio/" + filename;
    }
    return "Audio/" + DirectoryName + "/" + filename;
  }
  public AudioClip LoadAudioClipResource(string clipName)
  {
    string path = ResourcePath(clipName);
    // The cast gives null if the asset is missing or is not an AudioClip; in either case the error
    // is logged and null is returned.
    var clip = Resources.Load(path) as AudioClip;
    if (clip == null)
    {
      Debug.LogError("Failed to load audio clip at \"" + path + "\"");
    }
    return clip;
  }
}
public class SoundGroup
{
  public SoundResource Resource;
  public float LastPlay;
  public bool ManualFirst;
  
  public SoundGroup() 
  { 
    Resource = null;
    ManualFirst = true;
    Reset();
  }
  public SoundGroup(SoundResource r) 
  { 
    Resource = r;
    ManualFirst = true;
    Reset();
  }
  public void Reset() 
  { 
    // With float.MinValue, SecondsSince becomes huge, so the first Grab passes both the
    // repeat-delay check and the auto first-reset check.
    LastPlay = float.MinValue;
  }
  public float SecondsSince(float t) 
  { 
    return t - LastPlay; 
  }

  public AudioClip Grab
  {
    get
    {
      AudioClip clip = null;
      float time = Time.time;      
      float sinceLast = SecondsSince(time);      
      // The first clip is preferred. Because ManualFirst starts true, the first Grab can pick it
      // even with manual reset. ManualFirst is cleared and LastPlay stamped only when a clip is
      // chosen, even a null one. A call made while waiting returns null and leaves the state
      // unchanged.
      if (Resource.UseFirst(sinceLast, ManualFirst))
      {
        clip = Resource.firstClip;
      }
      else if (sinceLast >= Resource.RepeatDelay)
      {
        clip = Resource.NextClip();
      }
      else
      {
        return null; // don't update while we're waiting for the delay
      }
      ManualFirst = false;
      LastPlay = time;
      return clip;
    }
  }
  
  /// <summary>
  /// These variants skip the delay checks and leave LastPlay and ManualFirst untouched.
  /// </summary>
  public AudioClip GrabNoTiming
  {
    get { return Resource.NextClip(); }
  }
  public AudioClip GrabFirstNoTiming
  {
    get { return Resource.firstClip; }
  }
}
