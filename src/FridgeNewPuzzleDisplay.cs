/*
 * Types a TextMesh message in one character at a time, holds the full text for PauseTime, then
 * erases it from the front while it stays right-aligned, and finally deactivates itself.
 * BeginDisplay must run first. It measures the full message to place the text around the given
 * centre, clears the text, and sets the character count that Update turns into a typing duration.
 * Update then moves through APPEAR, PAUSE and DISAPPEAR. It uses mTypingElapsed as one clock that
 * counts up while typing and back down while erasing. Start and end are announced by constructing
 * message objects, and entering PAUSE also changes the background music.
 */
using UnityEngine;


[RequireComponent(typeof(TextMesh))]
public class FridgeNewPuzzleDisplay : MonoBehaviour
{
	public TextMesh Text;
	public Transform Tx;
	
	public string NewPuzzleMessage = "Here Comes a\n                New Puzzle!";
	public float PauseTime = 0.4f;
	protected int CharactersPerSecond;

	protected float mTypingElapsed;
	protected float mPauseElapsed;
	int mCharsInMessage;
	
	//----------------------------------------------------------------
 	public enum DisplayPhase{ APPEAR, DISAPPEAR, PAUSE };

	DisplayPhase mPhase;
	public DisplayPhase Phase
	{
		get{ return mPhase; }
	}
	public bool IsDisplaying()
	{
		return( gameObject.activeInHierarchy );
	}
	
	//----------------------------------------------------------------
	// Call this when the new-puzzle display will be started.
	//
	public void BeginDisplay( Vector3 center )
	{
		// OnDisplayComplete zeroes mTypingElapsed, so this holds only if the previous run played
		// through to its end.
		Asserts.Assert( mTypingElapsed == 0 );
		GameObjectUtils.SetActiveRecursively( gameObject, true );
		// The rate is re-read on every begin. A zero rate makes Update deactivate the object on
		// its next frame, and on that path no done message is sent.
		CharactersPerSecond = MagnetMaker.FridgeHint.PromptLeadCharsPerSec;
		mTypingElapsed = 0f;
		mCharsInMessage = 0;
		mPauseElapsed = 0;
		mPhase = DisplayPhase.APPEAR;
		
		// Get text set-up:
		Text.anchor = TextAnchor.UpperLeft;
		Text.text = NewPuzzleMessage;
		// The bounds are measured while the full message is set, so the placement fits the whole
		// text and not the empty string set below.
		Bounds size = Text.renderer.bounds;
		Vector3 tl = center;
		// Extents are half-sizes. Moving left by extents.x and up in z by extents.z puts the
		// upper-left anchor where the finished text will be centred on 'center'.
		tl.x -= size.extents.x;
		tl.z += size.extents.z;
		Tx.localPosition = tl;
		
		// Clear it once again, then no messages until mTypingElapsed reaches full
		Text.text = string.Empty;
		// Update divides this by the rate to get the typing time. For example, 30 characters at 12
		// per second type for 2.5 seconds.
		mCharsInMessage = NewPuzzleMessage.Length;

		// The message is sent by constructing it; the object is not kept.
		new MessageNewPuzzleDisplayBegin();
	}
	
	//----------------------------------------------------------------
	void Start()
	{
	}
	
	//----------------------------------------------------------------
	void Update()
	{
		// Possibly invisible
		if( CharactersPerSecond == 0 )
		{
			// Leaving here also avoids the division by CharactersPerSecond below.
			gameObject.SetActive( false );
			return;
		}

		float dt = Time.deltaTime;

		// Time to show all our characters:
		float timeTotal = mCharsInMessage / (float)CharactersPerSecond;

		// Appearing phase
		if( mPhase == DisplayPhase.APPEAR )
		{
			// The clamp makes the DISAPPEAR countdown start from exactly timeTotal.
			mTypingElapsed = Mathf.Min( mTypingElapsed + dt, timeTotal );
			if( mTypingElapsed >= timeTotal )
			{
				Text.text = NewPuzzleMessage;
				mPhase = DisplayPhase.PAUSE;

				// For now, time in the puzzle music, here:
				AudioMixer.instance.StopAllBackgroundTracks( true, 1f );
				// The new background track is scheduled 0.75 seconds out, after the stop of the
				// current tracks is requested.
				AudioMixer.instance.DelayedPlayBackgroundTrack( 0.75f, "JazzyLoop" );
			}
			else
			{
				// The cast truncates. For example, 1.05 s at 12 per second shows 12 characters.
				int charCount = (int)(mTypingElapsed * CharactersPerSecond);
				Asserts.Assert( charCount <= NewPuzzleMessage.Length );
				Text.text = NewPuzzleMessage.Substring( 0, charCount );
			}
		}
		// Pausing phase:
		else if( mPhase == DisplayPhase.PAUSE )
		{
			mPauseElapsed += dt;	
			if( mPauseElapsed >= PauseTime )
			{
				mPhase = DisplayPhase.DISAPPEAR;
				TransitionToDeleting();
			}
		}
		// Deleting phase:
		else if( mPhase == DisplayPhase.DISAPPEAR )
		{
			mTypingElapsed = Mathf.Max( mTypingElapsed - dt, 0 );
			int charCount = (int)(mTypingElapsed * CharactersPerSecond);
			// Taking the last charCount characters erases from the front. With 40 characters and
			// 12 left, this is Substring(28, 12). The LowerRight anchor keeps the remaining tail
			// fixed in place.
			Text.text = NewPuzzleMessage.Substring( NewPuzzleMessage.Length-charCount, charCount );
			
			if( mTypingElapsed <= 0 )
				OnDisplayComplete();
		}
	}	
	
	//-----------------------------------------------
	// We move the anchor point by the text's size, then re-position
	// the text for right-justified:
	void TransitionToDeleting()
	{
		// These bounds cover the full message, which is set when PAUSE begins. Moving the anchor
		// by the whole width right and the whole height down in z goes from the upper-left corner
		// to the lower-right one, so the anchor change below does not shift the visible text.
		Bounds size = Text.renderer.bounds;
		
		Vector3 tl = Tx.localPosition;
		tl.x += size.size.x;
		tl.z -= size.size.z;
		Tx.localPosition = tl;
		
		Text.anchor = TextAnchor.LowerRight;
	}
	
	//-----------------------------------------------
	void OnDisplayComplete()
	{
		// Zeroing here satisfies the assert in the next BeginDisplay.
		mTypingElapsed = 0;
		gameObject.SetActive( false );
		new MessageNewPuzzleDisplayDone();
	}
}
