using UnityEngine;
using System.Collections;

/// <summary>
/// Singleton that runs the lazy loads one at a time from Start: first the early resources (those
/// a chapter needs to begin), then the late ones (those the store needs). Each resource's own
/// load sends MessageLazyLoadStart and MessageLazyLoadEnd.
/// </summary>
public class LazyLoadManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; later copies destroy themselves.
    /// </summary>
    public static LazyLoadManager instance;

    public LazyLoadResource[] EarlyResources = new LazyLoadResource[0];
    public LazyLoadResource[] LateResources = new LazyLoadResource[0];

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(this);
    }

    void Start()
    {
        StartCoroutine(LoadAll());
    }

    /// <summary>
    /// True once every early resource has finished loading.
    /// </summary>
    public bool EarlyComplete
    {
        get { return AllComplete(EarlyResources); }
    }

    /// <summary>
    /// True once every resource, early and late, has finished loading.
    /// </summary>
    public bool LateComplete
    {
        get { return AllComplete(EarlyResources) && AllComplete(LateResources); }
    }

    /// <summary>
    /// Marks the early resources urgent, so their loads stop spreading work over frames, and starts
    /// every early load not yet started.
    /// </summary>
    public void LoadEarlyUrgently()
    {
        foreach (LazyLoadResource res in EarlyResources)
        {
            res.Urgent = true;
            res.LazyLoad();
        }
    }

    IEnumerator LoadAll()
    {
        foreach (LazyLoadResource res in EarlyResources)
        {
            res.LazyLoad();
            yield return StartCoroutine(res.WaitForLoadCompletion());
        }
        foreach (LazyLoadResource res in LateResources)
        {
            res.LazyLoad();
            yield return StartCoroutine(res.WaitForLoadCompletion());
        }
    }

    static bool AllComplete(LazyLoadResource[] resources)
    {
        foreach (LazyLoadResource res in resources)
        {
            if (res.LoadState != LazyLoadResource.LState.COMPLETE)
            {
                return false;
            }
        }
        return true;
    }
}
