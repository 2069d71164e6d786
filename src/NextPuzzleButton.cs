using UnityEngine;

/// <summary>
/// Tap handler that leaves the results screen and ends the current game.
/// </summary>
public class NextPuzzleButton : GestureReceiver 
{
	public VictoryDefeatMenu VdMenu;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	public override void ReceiveTap(int fingerIndex, Vector2 fingerPos)
	{
		TapResponse.ApplyTapResponse(gameObject);
			
		if (VdMenu != null)
		{
			VdMenu.Unshow();
		}

		// Posting the message is done by constructing it.
		new MessageEndCurrentGame();
	}
}
