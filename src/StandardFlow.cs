/*
 * A game flow whose Start only calls the base GameFlow.
 */
using UnityEngine;

public class StandardFlow : GameFlow
{
	public override void Start()
	{
		base.Start();
	}
}
