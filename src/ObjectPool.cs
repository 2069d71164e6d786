using System.Collections.Generic;

/// <summary>
/// A pool of reusable objects. Resources are added once and then handed out by Request and given
/// back by Release; each is told its slot index when handed out.
/// </summary>
public class ObjectPool<T> where T : class, Poolable
{
    private List<T> mResources = new List<T>();
    private List<bool> mInUse = new List<bool>();

    /// <summary>
    /// Adds a resource to the pool, free for the next Request.
    /// </summary>
    public void AddResource(T resource)
    {
        mResources.Add(resource);
        mInUse.Add(false);
    }

    /// <summary>
    /// Hands out a free resource, or null when every one is in use.
    /// </summary>
    public T Request()
    {
        for (int i = 0; i < mResources.Count; i++)
        {
            if (!mInUse[i])
            {
                mInUse[i] = true;
                mResources[i].OnPoolAllocate(i);
                return mResources[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns a handed-out resource to the pool; one that is not handed out is left alone.
    /// </summary>
    public void Release(T resource)
    {
        int i = resource.PoolIndex;
        if (i >= 0 && i < mResources.Count && mInUse[i] && mResources[i] == resource)
        {
            mInUse[i] = false;
            resource.OnPoolReturn();
        }
    }
}
