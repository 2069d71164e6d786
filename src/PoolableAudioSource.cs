/*
 * Pairs a Unity AudioSource with its slot in an object pool and a tag marking it as a sound effect
 * or background source. The pool calls OnPoolAllocate to record the index and activate the
 * source's GameObject. It calls OnPoolReturn to clear the index and clip and deactivate the
 * object. ResetSource restores default playback settings.
 */
using UnityEngine;

public class PoolableAudioSource : Poolable
{
  public enum SourceType { NONE, SOUND_FX, BACKGROUND }
		
  public AudioSource   Source;
  public SourceType    SType;
  private int          mPoolIndex;
	
  public PoolableAudioSource() 
  { 
    // -1 means the object does not currently hold a pool slot.
    mPoolIndex = -1;
    Source = null;
    SType = SourceType.NONE;
  }
  public PoolableAudioSource(AudioSource aSource) 
  { 
    mPoolIndex = -1;
    Source = aSource;
    SType = SourceType.NONE;
  }

  public void OnPoolAllocate(int poolNdx) 
  { 
    mPoolIndex = poolNdx; 
    Source.gameObject.SetActive(true); 
  }
  public void OnPoolReturn()
  { 
    mPoolIndex = -1;
    Source.clip = null;
    Source.gameObject.SetActive(false);
  }
  public void ResetSource()
  {
    Source.pitch = 1f;
    Source.volume = 1f;
    Source.priority = 128; // midway between 0 = highest and 255 = lowest
    Source.loop = false;
    SType = SourceType.NONE;
  }
  
  public int PoolIndex 
  {
    get{ return mPoolIndex; }
  }
  public string PoolString
  {
    get
    {
      if (Source != null && Source.clip != null)
      {
        return Source.clip.name;
      }
      return "empty";
    }
  }
  /// <summary>
  /// Lets a wrapper be passed wherever an AudioSource is expected; a null wrapper throws
  /// NullReferenceException.
  /// </summary>
  public static implicit operator AudioSource(PoolableAudioSource pas)
  {
    return pas.Source;
  }
}
