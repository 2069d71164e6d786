using UnityEngine;

/// <summary>
/// This is a test script used to browse the SoundResource class.
/// </summary>
[ExecuteInEditMode]
public class SoundResourceTest : MonoBehaviour 
{
    void Start () 
    {
	    
	}
	
	void Update () 
    {	   
	}

    void DoClip(AudioClip clip, SoundResource res, int loopRepetitions)
    {
    }
}
