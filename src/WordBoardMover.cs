using UnityEngine;

public class WordBoardMover : MonoBehaviour
{
	public Vector3 OnScreenPos = new Vector3(0, -10, 200);
	public Vector3 OffscreenPos;
	public iTween.EaseType MoveEaseType = iTween.EaseType.easeOutQuad;
	
	public float TimeToAppear;
	public float TimeToDisappear;
	
	public bool DoOffscreenInitialization = true;
	
	public Camera WbCamera;
	public Transform Board;
	
	protected bool HasAppeared;
	
	/// <summary>
	/// Sizes the board to the play area. When enabled, it also places the board past the far screen
	/// edge and records that spot as OffscreenPos.
	/// </summary>
	private void SetupScales()
	{
		// Y scale: We want the thing to fill the width of the screen, so
		// we have to know the local-space scale of a quad that fills that width
		Ray ray = WbCamera.ViewportPointToRay(new Vector3(1, 0, 0));
		
		float lsWidth = PlayAreaConstants.playAreaWidth;
		
		// Length: We will need to move the quad in proportion to the amount it naturally
		// extends past the far edge of the screen, so first we have to know
		// how much it extends
		float lsHeight = PlayAreaConstants.playAreaHeight;
		// Uses localScale.y, which the rescale below keeps unchanged, so the value is the same
		// before or after it.
		float moveAmount = ray.direction.z * Board.localScale.y;
		
		// since we have all the sizing information from above, we can use it to
		// set the local scale of the board 
		Board.localScale = new Vector3(lsWidth, Board.localScale.y, lsHeight);
		
		if (DoOffscreenInitialization)
		{
			// and the board's initial position is relative to the final size of
			// the board. We need to position it so that it starts right at the back
			// edge of the screen
			Vector3 p = transform.position;
			// X follows the camera and Y is kept; Z is pulled back by the board length minus the
			// overhang. With DoOffscreenInitialization off, OffscreenPos must be set in the
			// inspector.
			transform.position = WbCamera.transform.position +
				new Vector3(0, p.y - WbCamera.transform.position.y, -(lsHeight - moveAmount));
			
			// this is the default position at which we should appear
			OffscreenPos = transform.position;
		}
	}
	
	private void Appear()
	{
		TransitionTo(OnScreenPos, TimeToAppear);
		// Sent right after the tween starts, so listeners still see the starting position.
		new MessageBoardBeginMove(); // depends on OnScreenPos being set correctly
	}
	
	private void Disappear()
	{
		TransitionTo(OffscreenPos, TimeToDisappear);
		new MessageBoardBeginMove(); // depends on OffscreenPos being set correctly
	}
	
	private void TransitionTo(Vector3 pos, float time)
	{
		// iTween calls "EndTransition" by name on this object, so renaming that method breaks the
		// end message.
		iTween.MoveTo(gameObject, iTween.Hash("position", pos,
		                                      "time", time,
		                                      "easetype", MoveEaseType,
		                                      "oncomplete", "EndTransition"));
	}
	
	private void EndTransition()
	{
		// functions that depend on the current position of the board should listen
		// for this message instead of the start message
		new MessageBoardEndMove();
	}
	
	void Start ()
	{
		// Runs in Start, so WbCamera and Board must already be assigned.
		SetupScales();

		HasAppeared = false;
	}
	
	void Update ()
	{
	}
}
