/*
 * Types an "out of hearts" message in character by character and grows a separate heart transform
 * into view once enough characters show. The display stays in PAUSE until ClearDisplay is called,
 * either from outside or after persistent hearts have been seen for longer than
 * TimeBeforeHasHeartClear. It then erases the text from the end and deactivates. BeginDisplay arms
 * the state and Update drives it each frame. ForceClearDisplay ends it at once. Unlike the
 * new-puzzle display, a zero typing rate freezes it instead of hiding it.
 */
using UnityEngine;


[RequireComponent(typeof(TextMesh))]
public class FridgeOutOfHeartsDisplay : MonoBehaviour
{
	public TextMesh Text;
	public Transform Tx;
	
	public string OutOfHeartsMessage = "Out of       's";
	int HeartIntroCharPos;
	/// <summary>
	/// This is the number of printed characters before the heart starts growing. While erasing, the
	/// heart stays only while more than three times this many remain.
	/// </summary>
	public int HeartIntroOffset = 6;
	protected int CharactersPerSecond;
	
	public Transform HeartTx;
	protected float mHeartScaleElapsed;
	public float HeartScaleTime = 0.15f;
	/// <summary>
	/// This is the heart's full scale. Update lerps from zero to it as mHeartScaleElapsed moves
	/// between 0 and HeartScaleTime.
	/// </summary>
	public Vector3 HeartTxScale;

	protected float mTypingElapsed;
	protected float mPauseElapsed;
	int mCharsInMessage;
	
	//-------------------------
	public float TimeBeforeHasHeartClear = 1f;
	
	//----------------------------------------------------------------
 	public enum DisplayPhase{ APPEAR, DISAPPEAR, PAUSE };

 	protected DisplayPhase mPhase { get; set; }
	public DisplayPhase Phase
	{
		get{ return mPhase; }
	}
	public bool IsDisplaying()
	{
		return( gameObject.activeInHierarchy );
	}
	
	//----------------------------------------------------------------
	// Call this when heart display will be started.
	//
	public void BeginDisplay( Vector3 bottomLeft )
	{
		Asserts.Assert( mTypingElapsed == 0 );
		GameObjectUtils.SetActiveRecursively( gameObject, true );
		// The heart starts invisible, and Update grows it only once typing reaches
		// HeartIntroOffset.
		HeartTx.localScale = Vector3.zero;
		CharactersPerSecond = MagnetMaker.FridgeHint.PromptLeadCharsPerSec;
		mTypingElapsed = 0f;
		mCharsInMessage = 0;
		mPauseElapsed = 0;
		mPhase = DisplayPhase.APPEAR;
		
		// Get text set-up:
		Text.anchor = TextAnchor.LowerLeft;
		Text.text = OutOfHeartsMessage;
		Bounds size = Text.renderer.bounds;
		Vector3 bl = bottomLeft;
		// The message is measured at full length, and the anchor is moved left by 15% of its
		// half-width. The vertical position is taken from 'bottomLeft' as given.
		bl.x -= size.extents.x * 0.15f;
		Tx.localPosition = bl;
		
		// Clear it once again, then no messages until mTypingElapsed reaches full
		Text.text = string.Empty;
		HeartTx.localScale = Vector3.zero;
		mHeartScaleElapsed = 0;
		mCharsInMessage = OutOfHeartsMessage.Length;
		
		// This restarts the persistent-hearts timer that Update uses to trigger an automatic
		// clear.
		mHasHeartsElapsed = 0;

		new MessageOutOfHeartsDisplayBegin();
	}
		
	/// <summary>
	/// Only the phase changes. Update erases from the current mTypingElapsed, so a clear during
	/// typing removes just what was typed, and a clear during PAUSE starts from the full message.
	/// </summary>
	public void ClearDisplay()
	{
		mPhase = DisplayPhase.DISAPPEAR;
	}

	public void ForceClearDisplay()
	{
		if( IsDisplaying() )
		{
			// This deactivates the object and sends the done message; the text is emptied
			// afterwards so nothing stale remains.
			OnDisplayComplete();
			Text.text = string.Empty;
		}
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
			// The object stays active here, with no text change and no heart scaling, until the
			// rate is non-zero.
			return;
		}

		float dt = Time.deltaTime;

		// Time to show all our characters:
		float timeTotal = mCharsInMessage / (float)CharactersPerSecond;

		// Appearing phase
		if( mPhase == DisplayPhase.APPEAR )
		{
			mTypingElapsed = Mathf.Min( mTypingElapsed + dt, timeTotal );
			if( mTypingElapsed >= timeTotal )
			{
				Text.text = OutOfHeartsMessage;
				mPhase = DisplayPhase.PAUSE;
			}
			else
			{
				int charCount = (int)(mTypingElapsed * CharactersPerSecond);
				Asserts.Assert( charCount <= OutOfHeartsMessage.Length );
				Text.text = OutOfHeartsMessage.Substring( 0, charCount );
			}
		}
		// Pausing phase:
		else if( mPhase == DisplayPhase.PAUSE )
		{
			// PAUSE has no timeout of its own. It ends only through ClearDisplay, either from
			// outside or from the hearts check at the end of Update.
			mPauseElapsed += dt;	
		}
		// Deleting phase:
		else if( mPhase == DisplayPhase.DISAPPEAR )
		{
			mTypingElapsed = Mathf.Max( mTypingElapsed - dt, 0 );
			int charCount = (int)(mTypingElapsed * CharactersPerSecond);
			// Keeping the first charCount characters erases from the end, the reverse of the
			// new-puzzle display.
			Text.text = OutOfHeartsMessage.Substring( 0, charCount );
			
			if( mTypingElapsed <= 0 )
				OnDisplayComplete();
		}
		
		// Heart scaling:
		int charsPrinted = Text.text.Length;
		// With HeartIntroOffset 6, the heart grows once 6 characters are typed. While erasing, it
		// starts shrinking once 18 or fewer remain, so it leaves before the text does.
		if( ( charsPrinted >= HeartIntroOffset ) && (mPhase != DisplayPhase.DISAPPEAR || charsPrinted > HeartIntroOffset*3) )
			mHeartScaleElapsed = Mathf.Min( mHeartScaleElapsed + Time.deltaTime, HeartScaleTime );
		else
			mHeartScaleElapsed = Mathf.Max( mHeartScaleElapsed - Time.deltaTime, 0f );

		// The coefficient runs from 0 to 1, so the heart scale eases in and out over
		// HeartScaleTime.
		float heartScaleCoeff = mHeartScaleElapsed / HeartScaleTime;
		HeartTx.localScale = Vector3.Lerp( Vector3.zero, HeartTxScale, heartScaleCoeff );
		
		// Make sure text is done before removing heart-hud:
        if( ( mPhase != DisplayPhase.DISAPPEAR ) && ( HeartManager.HasPersistentHearts ) )
		{
            // This timer counts only while not erasing and while hearts are persistent. It is not
            // reset when they stop, so separate intervals add up. It is reset only in
            // BeginDisplay.
            mHasHeartsElapsed += Time.deltaTime;
            if( mHasHeartsElapsed > TimeBeforeHasHeartClear ) 
			{
				// After this call the phase is DISAPPEAR, so the check above stops calling
				// ClearDisplay on later frames.
				ClearDisplay();
			}
		}
	}
	
	//-----------------------------------------------
	float mHasHeartsElapsed;
	
	//-----------------------------------------------
	void OnDisplayComplete()
	{
		// Both timers are zeroed so the next BeginDisplay assert passes and the heart starts from
		// zero scale.
		mTypingElapsed = 0;
		mHeartScaleElapsed = 0;
		gameObject.SetActive( false );
		new MessageOutOfHeartsDisplayDone();
	}
}
