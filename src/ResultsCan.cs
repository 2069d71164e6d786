/*
 * Holds pre-made hint results. ResultsCan carries the type, delay, target word and used state, and
 * CannedClueResult<T> stores a typed payload that GetCannedResult returns as object for callers to
 * cast.
 */
using UnityEngine;

public abstract class ResultsCan
{
    public HintType             HType;
    public bool                 Used;
    public float                ResultDelay;
    public string               TargetWord;

    public abstract object      GetCannedResult( );

    public int XmlLookupIndex = -1;

    protected ResultsCan()
	{

	}

    /// <summary>
    /// Makes the entry reusable by clearing Used and XmlLookupIndex; the payload is kept.
    /// </summary>
    public virtual void Reset( )
    {
        Used = false;
        XmlLookupIndex = -1;
    }
}


public class CannedClueResult <T> : ResultsCan
{
    public T Result;

    public CannedClueResult()
    {
        Used = false;
    }

    public CannedClueResult( HintType ht, T r, float delay, string target = null )
    {
        Used = false;
        HType = ht;
        Result = r;
        ResultDelay = delay;
        TargetWord = target;
    }

    public override object GetCannedResult()
    {
        return Result;
    }
}
