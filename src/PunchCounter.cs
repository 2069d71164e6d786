using UnityEngine;

/// <summary>
/// Tunable timings and scales for punch text animation.
/// </summary>
[System.Serializable]
public class PunchParams
{
	public float PunchTextTime = 0.8f;
	public float PunchTextTimeDecrease = 0.1f;
	public float PunchTextScale = 0.1f;
	public float PunchTextScaleIncrease = 0.04f;
}

public class PunchCounter : MonoBehaviour 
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
