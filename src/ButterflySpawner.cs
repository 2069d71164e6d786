using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ButterflySpecies
{
    public string ButterflyName;
    public Texture DiffuseTex;
    public Texture NormalTex;
    public Vector3 Size;
    public float SpawnInterval;
}

public class ButterflySpawner : MonoBehaviour
{
    public enum SpawnType
    {
        NONE,
        OFF_SCREEN,
        CENTER
    }

	public ButterflyPath ButterflyPrefab;
	protected ObjectPool<PoolableButterfly> mButterflyPool = new ObjectPool<PoolableButterfly>();
    public ObjectPool<PoolableButterfly> Pool { get { return mButterflyPool; } }

    /// <summary>
    /// Indexed by species chooser results, so it needs at least ButterflyLevel entries (up to 3).
    /// </summary>
    public ButterflySpecies[] Species; //stored by level
	public float MoveUnitsPerSecond, CenterSpawnInTime, SpawnInterval, SpecialSpawnInterval;
    
	public int CenterSpawnCount = 3;

	protected KeyValuePair<string, iTweenPath>[] OffscreenPaths;
	protected KeyValuePair<string, iTweenPath>[] CenterPaths;

    protected ChooseElimination mOffscreenChooser;
    protected ChooseElimination mCenterChooser;
    protected int mSpecialSpawnerCount = 0;
	public iTween.EaseType EaseType;
	public float LookTime, KillTime, RandomYOffset = 1.0f;

    protected SpawnType mSpawn = SpawnType.NONE;

    public SpawnType Spawn
    {
        get { return mSpawn; }
        set { SetSpawnType(value); }
    }

	protected bool mRunning;

	ChooseElimination mSpeciesChooser;

	void Start()
	{
		mRunning = false;
		mSpeciesChooser = null;
		Messenger.Register(typeof(MessageKillButterflies), gameObject);
		StartCoroutine(GatherPaths());
	}

	/// <summary>
	/// Waits two frames so the scene's iTweenPaths have registered; paths added later are never
	/// picked up.
	/// </summary>
	System.Collections.IEnumerator GatherPaths()
	{ //have to wait for the paths to have initted. 1 frame should be enough, some of the paths have return 1's in their
		//iTweenPathCreator routines.
        //we're actually doing a lot of checking in Update() after a while, checking the storage of already retrieved paths.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

        //2 runs for memory allocations
		int offscreenCount = 0;
		int centerCount = 0;

        //we're hanging on to all the iTweenPath's in the scene awaiting use in this container for us.
		foreach (KeyValuePair<string, iTweenPath> itp in iTweenPath.paths)
		{
			// Keys starting with "center" go to CenterPaths; any other key containing "paper" is
			// skipped; the rest are off-screen paths.
			if (itp.Key.StartsWith("center"))
				centerCount++;
		    else if (!itp.Key.Contains("paper"))
		        offscreenCount++;
		}

		// Counting first lets both arrays be sized exactly before they are filled.
		CenterPaths = new KeyValuePair<string, iTweenPath>[centerCount];
		OffscreenPaths = new KeyValuePair<string, iTweenPath>[offscreenCount];

        //and getting them for separate use, we don't really have anything in the path list that we actively check against in here
		int c = 0; 
		int o = 0;
		foreach (KeyValuePair<string, iTweenPath> itp in iTweenPath.paths) 
		{
			if (itp.Key.StartsWith("center")) 
			{
				CenterPaths[c] = itp;
				c++;
			}
            else if (!itp.Key.Contains("paper"))
			{
				OffscreenPaths[o] = itp;
				o++;
			}
		}

        mOffscreenChooser = new ChooseElimination(offscreenCount);
        mCenterChooser = new ChooseElimination(centerCount);
	}

	public void DoSpawn(SpawnType st)
	{
        // A null chooser means the butterfly level is 0 and spawning is disabled.
        if (mSpeciesChooser == null) // butterflies should be disabled
        {
            return;
        }
        int speciesId;
		mSpeciesChooser.Choose(out speciesId);
		DoSpawn(st, Species[speciesId]);
	}
	
	public void DoSpawn(SpawnType st, ButterflySpecies species)
	{
		// Skipped until GatherPaths has run.
		if( OffscreenPaths == null || CenterPaths == null )
			return;

		KeyValuePair<string, iTweenPath> itp = GetPath(st);

        // changed pool resource request. may have been problematic because of asynchronous, delayed destroys.
        // this one releases and then immediately requests, which relisted the just killed resource.
		PoolableButterfly ppb = mButterflyPool.Request();
        ButterflyPath bp;

        // if the pool was empty, we need to add a brand new butterfly
		if (ppb == null)
		{ //add new button to pool
			bp = (Instantiate(ButterflyPrefab) as ButterflyPath);
			ppb = new PoolableButterfly(bp);
			bp.PoolResource = ppb;
			mButterflyPool.AddResource(ppb);
			// The new butterfly is added and then requested like any other, so the pool records it
			// as in use.
			ppb = mButterflyPool.Request();
            Asserts.Assert(ppb != null);
		}

		// Relies on PoolableButterfly converting to ButterflyPath.
		bp = (ButterflyPath)ppb;
		bp.transform.parent = transform;
		bp.Scale = species.Size;
		bp.Butterfly.localScale = species.Size;
		bp.Initialize(species.DiffuseTex, species.NormalTex, itp);
		bp.Move();
	}

	public KeyValuePair<string, iTweenPath> GetPath(SpawnType st)
	{
        int index;

        if (st == SpawnType.CENTER)
        {
            mCenterChooser.Choose(out index);
            return CenterPaths[index];
        }

        mOffscreenChooser.Choose(out index);
        return OffscreenPaths[index];   
	}

	System.Collections.IEnumerator RunSpawning()
	{
		mRunning = true;
		while (Spawn != SpawnType.NONE)
		{
			DoSpawn(Spawn);

			// Each wait varies randomly by ±15% of the interval so spawns don't fall into a steady
			// rhythm.
			float fUpdateTime = SpawnInterval * Random.Range(0.85f, 1.15f);
			yield return new WaitForSeconds(fUpdateTime);
		}

		mRunning = false;
	}

	public void CenterSpawn(int count)
	{
		ResetSpeciesChoices();
		StartCoroutine(SpawnAtCenter(count));
	}

	System.Collections.IEnumerator SpawnAtCenter(int spawnCount)
	{
		// Counts running special spawners so StopSpawning knows there are coroutines to stop.
		++mSpecialSpawnerCount;
		while (spawnCount > 0)
		{
			DoSpawn(SpawnType.CENTER);
			--spawnCount;
			float fUpdateTime = SpecialSpawnInterval * Random.Range(0.85f, 1.15f);
			yield return new WaitForSeconds(fUpdateTime);
		}
		--mSpecialSpawnerCount;
	}

	public void RandomSpawn(int count, float delay)
	{
		ResetSpeciesChoices();
		StartCoroutine(SpawnAnywhere(count, delay));
	}

	System.Collections.IEnumerator SpawnAnywhere(int spawnCount, float delay)
	{
		++mSpecialSpawnerCount;
		// The whole burst is spread over about SpecialSpawnInterval, e.g. 3 butterflies over 1.5s
		// gives about 0.5s each. A count of 0 divides by zero, but the loop then never runs.
		float spawnInterval = SpecialSpawnInterval / spawnCount;
		yield return new WaitForSeconds(delay);
		while (spawnCount > 0)
		{
			SpawnType st = SpawnType.OFF_SCREEN;
			// About one spawn in three uses a center path.
			if (Random.value < 0.333f)
				st = SpawnType.CENTER;

			DoSpawn(st);
			--spawnCount;

			float wait = spawnInterval * Random.Range(0.85f, 1.15f);
			yield return new WaitForSeconds(wait);
		}
		--mSpecialSpawnerCount;
	}

	public Vector3 SpawnPoint
	{
		get
		{
            var p = Camera.main.transform.position;
            // Flattened to ground level so path heights are taken from y = 0.
            p.y = 0;
			return p;
		}
	}

	void SetSpawnType(SpawnType st)
	{
		if (st == mSpawn)
			return;

		mSpawn = st;

		ResetSpeciesChoices();
		// Only one RunSpawning loop runs at a time. The interval comes from the species at index
		// level-1.
		if (!mRunning && ButterflyLevel > 0)
		{
			SpawnInterval = Species[ButterflyLevel - 1].SpawnInterval;
			StartCoroutine(RunSpawning());
		}
	}

	void StopSpawning()
	{
		if (mRunning || mSpecialSpawnerCount > 0)
		{
			// Stops every coroutine on this component, including GatherPaths if it has not yet
			// finished.
			StopAllCoroutines();
			mSpecialSpawnerCount = 0;
		}

		if (mRunning)
			mRunning = false;
		mSpawn = SpawnType.NONE;
	}

	public void ResetSpeciesChoices()
	{
		int level = ButterflyLevel;
        if (level == 0)
        {
            mSpeciesChooser = null; // no more butterflies, kill the chooser
        }
		else if (mSpeciesChooser == null || mSpeciesChooser.GetMaxChoice() != level)
		{
			mSpeciesChooser = new ChooseElimination(level);
		}
	}

	public int ButterflyLevel
	{
		get
		{
			int butterflyLevel = PowerManager.ButterflyPower.ButterflyLevel;

			// Any power level above 1 maps to 3, so the level is only ever 0, 1 or 3.
			if (butterflyLevel > 1)
				return 3;

			return butterflyLevel;
		}
	}

	void _KillButterflies(MessageKillButterflies msg)
	{
		StopSpawning();
	}

    private ButterflyPath LoadButterfly(string bfName)
    {
        string fileName = "Butterflies/" + bfName;

        Object obj = Resources.Load(fileName);

        if (obj == null)
        {
            Debug.LogWarning("Failed to load " + fileName);
        }

        GameObject go = obj as GameObject;

        if (go == null)
        {
            Debug.LogWarning("umm.... " + fileName);
        }

        return go.GetComponent<ButterflyPath>();
    }
}
