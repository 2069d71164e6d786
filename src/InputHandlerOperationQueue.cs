using System;
using System.Collections.Generic;

/// <summary>
/// Operations waiting for an input handler, which applies one per frame. Ordered by precedence
/// (higher first, through CompareTo); operations of equal precedence keep their arrival order.
/// </summary>
public class InputHandlerOperationQueue<T> where T : class, IComparable
{
    protected List<T> mQueue = new List<T>();

    public List<T> Queue
    {
        get { return mQueue; }
    }

    public bool IsEmpty
    {
        get { return mQueue.Count == 0; }
    }

    /// <summary>
    /// The operation that will apply next; null when empty.
    /// </summary>
    public T Front
    {
        get { return mQueue.Count > 0 ? mQueue[0] : null; }
    }

    /// <summary>
    /// The operation that will apply last; null when empty.
    /// </summary>
    public T Back
    {
        get { return mQueue.Count > 0 ? mQueue[mQueue.Count - 1] : null; }
    }

    /// <summary>
    /// Places op after every queued operation of equal or higher precedence.
    /// </summary>
    public void Enqueue(T op)
    {
        int i = mQueue.Count;
        while (i > 0 && op.CompareTo(mQueue[i - 1]) > 0) {
            --i;
        }
        mQueue.Insert(i, op);
    }

    public T Dequeue()
    {
        T op = mQueue[0];
        mQueue.RemoveAt(0);
        return op;
    }

    public void ClearQueue()
    {
        mQueue.Clear();
    }
}
