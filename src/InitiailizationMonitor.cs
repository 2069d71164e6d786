using UnityEngine;
using System.Collections;

//
// This class is slapped onto the scene in which you would prefer
// to start your game.
// It communicates when all of the Singletons related to the game's
// framework have finished starting up.
//
public class InitiailizationMonitor : MonoBehaviour
{
	public static InitiailizationMonitor instance;
	public static int sInstance = 0;
	bool isValid = true;
	int mInstance = -1;
	
	/// <summary>
	/// Holds the scene that was open at startup while scene 0 runs the initializers; -1 means none.
	/// </summary>
	private static int TargetLevel = -1;
	public static int targetLevel { get { return TargetLevel; } }
	
	void Awake()
	{
		mInstance = sInstance;
		++sInstance;
		
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			isValid = false;
			Destroy(this.gameObject);
			return;
		}
		
		// make sure we're loading it at top (otherwise Initializers don't run)
		if (Messenger.instance == null && Application.loadedLevel > 0)
		{
			TargetLevel = Application.loadedLevel;
			Application.LoadLevel(0);
			Debug.Log("InitiailizationMonitor: Loading initialization scene");
		}
		
		DontDestroyOnLoad(this);
	}
	
	void OnLevelWasLoaded(int lvl)
	{
		// Copies destroyed in Awake still receive the callback, so they return here.
		if (!isValid || mInstance < 0)
		{
			return;
		}
		Debug.Log(mInstance+" Finished loading level "+lvl);
		
		if (Application.loadedLevel == 0 && TargetLevel > 0)
		{
			StartCoroutine(LoadTargetLevel());
		}
	}
	
	System.Collections.IEnumerator LoadTargetLevel()
	{
		Asserts.Assert(Application.isEditor);
		yield return new WaitForEndOfFrame();
		// Cleared before loading so returning to scene 0 later does not loop back.
		int target = TargetLevel;
		TargetLevel = -1;
		Application.LoadLevel(target);
		Debug.Log("InitiailizationMonitor: Restoring initial scene");
	}
	
	// Use this for initialization
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
	}
}
