/*
 * Adapts a ButterflyPath to a pool. Allocation records the pool index and activates the
 * butterfly's object tree. Return clears the path, hides the object and resets the index to -1.
 * The implicit conversion yields the wrapped ButterflyPath.
 */
using UnityEngine;

public class PoolableButterfly : Poolable
{
	public ButterflyPath Bfly;
	private int mPoolIndex;

    public PoolableButterfly()
    {
        Bfly = null;
        mPoolIndex = -1;
    }

    public PoolableButterfly(ButterflyPath bfly)
    {
        Bfly = bfly;
        mPoolIndex = -1;
    }

    public void OnPoolAllocate(int poolNdx)
    {
        mPoolIndex = poolNdx;
        GameObjectUtils.SetActiveRecursively(Bfly.gameObject, true);
    }

	public void OnPoolReturn()
	{
		mPoolIndex = -1;
		// An empty pair has a null key, so PoolString reports "empty" afterwards.
		Bfly.Path = new System.Collections.Generic.KeyValuePair<string, iTweenPath>();
		Bfly.gameObject.SetActive(false);
	}
	
	public int PoolIndex { get { return mPoolIndex; } }
	
	public string PoolString
	{
		get
		{
			if (Bfly != null && !string.IsNullOrEmpty(Bfly.Path.Key))
			{
				return Bfly.Path.Key;
			}
			return "empty";
		}
	}
	
	public static implicit operator ButterflyPath(PoolableButterfly pb)
	{
		return pb.Bfly;
	}
}
