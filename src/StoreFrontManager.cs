/*
 * Tracks which store items of type T are currently available, with static accessors that all go
 * through BaseInstance. AvailabilityOrder fixes the unlock sequence, and expanding takes a longer
 * prefix of it. Every effective change sends MessageStoreAvailabilityChange with the subclass's
 * Front.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class StoreFrontManager<T> : MonoBehaviour
{
    /// <summary>
    /// Must be assigned before any static member is used; each static reads through it.
    /// </summary>
    public static StoreFrontManager<T> BaseInstance;
    public List<T> StoreAvailable = new List<T>();
    public T[] AvailabilityOrder = new T[0];
    public int StartingAvailabilityCount = 2;        	
    
    public abstract StoreFront Front { get; }
    public abstract EquipmentType[] GetAvailableEquipment { get; }
		
	public static EquipmentType[] AvailableEquipment
	{
	    get { return BaseInstance.GetAvailableEquipment;    }
	}
    
    public static bool IsAvailable( T hType )
    {        
        return BaseInstance.StoreAvailable.Contains(hType);        
    }    
    
    public static int AvailableCount
    {
        get { return BaseInstance.StoreAvailable.Count; }
    }

    public static T[] StartingAvailabile
    {
        get  
        {
         return OrderedAvailable(
         BaseInstance.StartingAvailabilityCount);   
        }
    }
    
    public static T[] OrderedAvailable(int count)
    {
        // Clamped to the order's length, e.g. an order of 5 and a count of 8 returns all 5.
        count = Mathf.Min(count,BaseInstance.AvailabilityOrder.Length);
        T[] rVal = new T[count];
        for (int i = 0; i < rVal.Length; ++i)
        {
            rVal[i] = BaseInstance.AvailabilityOrder[i];
        }
        return rVal;
    }
    
    public void MakeAvailable(T ht)
    {
        // Duplicates are ignored and send no message.
        if (!StoreAvailable.Contains(ht))
        {
            StoreAvailable.Add(ht);
            new MessageStoreAvailabilityChange(Front);
        }
    }
    
    public virtual void MakeUnavailable(T ht)
    {
        // A message is sent only if the item was actually in the list.
        if (StoreAvailable.Remove(ht))
        {
            new MessageStoreAvailabilityChange(Front);
        }
    }    
    
    public virtual void ExpandAvailability(int nToExpand)
    {
        // With an order of 6, 2 available and a request of 5: unowned is 4, a warning is logged,
        // and availability becomes the first 6. The list is replaced, so items added outside the
        // order are dropped.
        int unowned = AvailabilityOrder.Length - AvailableCount;
        if (nToExpand > unowned)
        {
            Debug.LogWarning(string.Format("{0} only has space to expand for {1} and not {2}.  Clamping.",
                           Front, unowned, nToExpand));
        }
        nToExpand = Mathf.Min( unowned, nToExpand);
        
        int newTot = AvailableCount + nToExpand;
        SetAvailabilityTo(OrderedAvailable(newTot), true);
    }
    
    public void SetAvailabilityTo( T[] ht, bool notifyStoreChange )
    {
        // Replaces the whole list; duplicates in ht are kept as given.
        ClearStoreAvailability();
        StoreAvailable.AddRange( ht );
        if (notifyStoreChange)
        {
            new MessageStoreAvailabilityChange(Front);
        }
    }
    
    protected void ClearStoreAvailability()
    {
        StoreAvailable.Clear();        
    }
}
