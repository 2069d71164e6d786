using UnityEngine;

/// <summary>
/// Remembers which FreezerScrollableLists were available when this object was created.
/// </summary>
public class FreezerListAvailability
{
	public bool[] Availability = new bool[0];

	/// <summary>
	/// Remembers which FreezerScrollableLists were available when this object was created.
	/// </summary>
	/// <param name="lists">Lists.</param>
	public void SetupAvailability (FreezerScrollableList[] lists)
	{
		if (lists == null)
			return;

		// The array is reallocated only when the count changes, so a same-sized call overwrites
		// the existing flags in place.
		if (Availability.Length != lists.Length)
			Availability = new bool[lists.Length];

		// Flags follow the order of the lists array; a null entry would throw here.
		int k = 0;
		foreach (FreezerScrollableList list in lists)
			Availability[k++] = list.Available;
	}
}
