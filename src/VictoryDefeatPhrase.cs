using UnityEngine;

/// <summary>
/// Behaviour with no logic yet; it only marks an object.
/// </summary>
public class VictoryDefeatPhrase : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
