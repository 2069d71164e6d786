using UnityEngine;

public class GameObjectUtils
{
	// Destroys a parent objects children
	public static void DestroyAllChildren(Transform parent)
	{
		// Create an array (so we don't break anything
		// like iterators) and destroy all the children that way.
		var children = new Transform[parent.childCount];

		int i = 0;
		foreach(Transform child in parent)
		{
			children[i] = child;
			i++;
		}

		// Only the i slots filled above are read; with no children nothing is destroyed.
		for(int index = 0; index < i; index++)
		{
			// Object.Destroy is deferred to the end of the frame, so the children remain in the
			// hierarchy until then.
			Object.Destroy(children[index].gameObject);
		}		
	}

	// Destroys a parents children whose objects also have a valid
	// type T component
	public static void DestroyChildrenOfType<T>(Transform parent) where T : Component
	{
		// Create an array (so we don't break anything
		// like iterators) and destroy all the children that way.
		var children = new Transform[parent.childCount];
		
		int num = 0;
		foreach(Transform child in parent)
		{
			// Children without a T component are skipped, so only the first num slots of the array
			// hold entries.
			if(child.GetComponent<T>() != null)
			{
				children[num] = child;
				num++;
			}
		}
		
		for(int i = 0; i < num; i++)
		{
			Object.Destroy(children[i].gameObject);
		}		
	}
	
	// Destroys a parents children whose objects have the given name
	public static void DestroyAllChildrenNamed(Transform parent, string name, bool ignoreCase = false)
	{
		// Create an array (so we don't break anything
		// like iterators) and destroy all the children that way.
		var children = new Transform[parent.childCount];
		
		int num = 0;
		if(ignoreCase == false)
		{
			foreach(Transform child in parent)
			{
				// Ordinary string equality, so this match is case-sensitive and exact.
				if(child.name == name)
				{
					children[num] = child;
					num++;
				}
			}
		}
		else
		{
			foreach(Transform child in parent)
			{
				// Ordinal comparison ignores case without depending on the current culture.
				if(string.Equals(child.name, name, System.StringComparison.OrdinalIgnoreCase))
				{
					children[num] = child;
					num++;
				}
			}
		}
		
		for(int i = 0; i < num; i++)
		{
			Object.Destroy(children[i].gameObject);
		}		
	}
	
	// Sets a game object and all child objects as on or off.
	public static void SetActiveRecursively(GameObject rootObject, bool active)
	{
		// Children are handled before the root, so the root is the last object to change state.
		foreach (Transform child in rootObject.transform)
		{
			SetActiveRecursively(child.gameObject, active);
		}

		rootObject.SetActive(active);
	}

}
