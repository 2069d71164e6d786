#define _DEBUG

using UnityEngine;
using System.Collections;

public class FridgePhraseWord : GestureReceiver, FingerHoldable, GrayableItem, InterfaceElement, Sinkable, MagnetGeometry, MagnetInterface
{
	private static FridgePhraseWord sCurrentlySelected = null;

	// ------------------------------- static methods --------------------------------

	public static FridgePhraseWord CurrentlySelected
	{
		get { return sCurrentlySelected; }
		set 
		{
			if(value == null)
				ClearCurrentSelection();
			else
				sCurrentlySelected = value; 
		}
	}

	public static void ClearCurrentSelection()
	{
		sCurrentlySelected = null;
		new MessageClearPhraseSpotlight();
		new MessagePhraseWordSelected(null);
	}

	// ------------------------------- member vars --------------------------------


	public FridgePhraseInput FridgeInput;
	public PhraseWord OwnerWord;
	public ColoredMagnet Magnet;
	public TextMesh PartOfSpeech;

	private bool mPathComputed = false;
	private Transform Tx = null;
	private CubicBSpline3 mPath;
	private Quaternion BaseRotation;
	private Quaternion LaunchRotation;
	private bool mLaunched = false;
	private float mElapsed = 0.0f;
	private bool mLaunchDone = true;
	private MagnetOutlineBorder mBorder = null;

	//magnetGeometry interface
	public Vector3 localPos { get { return Tx.localPosition; } }	
	public Vector3 worldPos { get { return Tx.position; } }	

	public Vector3 PathStart { get { return mPath.GetControlPoint (0); } }
	public Vector3 PathEnd { get { return mPath.GetControlPoint (mPath.GetNumControlPoints ()-1); } }
	public float LaunchInterpolant { get { return mElapsed / FridgeInput.EllipsePathTime; } }
	public bool Launched
	{
		get { return mLaunched; }
		set 
		{
			if(mLaunched != value)
			{
				mLaunchDone = false;
				if(value)
					NotifyAreaSelection();
			}
			mLaunched = value;
		}
	}

	// -----------------------------------    MagnetGeometry      ---------------------------

	// ----------------- MagnetGeometry -----------------

	public float magnetWidth { get { return Magnet.Scale.x; } }
	public float magnetHeight { get { return Magnet.Scale.z; } }
	public float magnetDepth { get { return Magnet.Scale.y; } }
	public Vector3 magnetSize { get { return Magnet.Scale; } }

	// ----------------- GrayableItem -----------------

	public bool GrayedOut 
	{
		get { return Magnet.GrayedOut; }
		set { Magnet.GrayOut (value); }
	}
	
	// ----------------- MagnetInterface -----------------

	public Color magnetColor { get { return Magnet.MagnetColor; } }
	public MagnetBehavior magnetMesh { get { return Magnet; } }
	public Transform magnetTx { get { return transform; } }
	public GameObject magnetGo { get { return gameObject; } }
	public bool isVisible
	{
		get 
		{
			Renderer magnetRenderer = Magnet.GetComponent<Renderer>();
			return magnetRenderer.isVisible; 
		}
	}

	// -----------------------------------    Sinkable      ---------------------------

	public Transform sinkTarget { get { return transform; } }
	protected StandardFridgeSink mSink = null;
	public SinkAnimation SinkAnim { get { return mSink; } }
	
	public void OnTransitionInBegin(SinkAnimation sink)
	{
		GameObjectUtils.SetActiveRecursively (gameObject, true);
		ForceStopLaunch();
		KillOutline();
	}
	
	public void OnTransitionInComplete(SinkAnimation sink)
	{
	}
	
	public void OnTransitionOutBegin(SinkAnimation sink)
	{
		StopOutline();
		Launched = false;
	}
	
	public void OnTransitionOutComplete(SinkAnimation sink)
	{
	}
	
	// ----- Sound methods
	
	public string InSoundName { get { return FridgeFreezerInput.FridgeSinkSound.InSoundName; } }
	public string OutSoundName { get { return FridgeFreezerInput.FridgeSinkSound.OutSoundName; } }
	public float InSoundLeadTime { get { return AudioMixer.TileSounds.TileSoundTime; } }
	public float OutSoundLeadTime { get { return AudioMixer.TileSounds.SecondaryClipLength; } }

	// -----------------------------------    InterfaceElement      ---------------------------

	public void SetInterfacePos(Vector3 localPos, bool recomputePath)
	{
		mInterfacePos = localPos;
		transform.localPosition = localPos;
		if(recomputePath)
		{
			// setup our path
			Asserts.Assert(FridgeInput != null && Tx != null);
			RecomputePath();
		}
	}

	// call directly if rolled into start instead of awake, until out-of-order crap is resolved
	public virtual void SetupSink()
	{
		if(mSink != null)
			mSink.Setup(PlayAreaConstants.instance.FridgeGeometry, this, Magnet.magnetSize * 0.5f, FridgeFreezerInput.instance.FridgeSinkParams, 0f, this);
		else
			Asserts.Assert(false);
	}

	public virtual void SetupCollider(float colliderWidth, float colliderHeight)
	{
		// Setup our game colliders
		BoxCollider box = collider as BoxCollider;
		if (box == null)
			box = gameObject.AddComponent<BoxCollider> ();
		
		box.size = new Vector3 (colliderWidth, magnetDepth, colliderHeight);
		box.isTrigger = true;
	}

	protected Vector3 mInterfacePos;
	public virtual Vector3 interfacePos { get { return mInterfacePos; } }


	public TransitionCapacity transitCaps { get { return mSink == null ? TransitionCapacity.FIXED : TransitionCapacity.DYNAMIC; } }
	
	public virtual SinkAnimation.MovementMode moveMode 
	{
		get 
		{
			if(mSink == null)
				return SinkAnimation.MovementMode.VERTICAL;
			else
				return mSink.Mode;
		}
		
		set
		{ 
			mSink.Mode = value;
		}
	}
	
	public virtual TransitionState transitState
	{ 
		get 
		{ 
			if(mSink == null)
				return TransitionState.IDLE;
			else
				return mSink.transitState; 
		}
		
		set
		{
			if(inTransition)
			{
				Debug.LogError("Unable to begin transition while already in transit");
			}
			else if(value == TransitionState.TRANSIT_IN)
			{
				mSink.TransitionIn(interfacePos, 0f); // one param greatly simplifies things
			}
			else if(value == TransitionState.TRANSIT_OUT)
			{
				mSink.TransitionOut(0f);
			}
			else
			{
				// hmm. could (should?) send message to elements to halt their transitions...
			}
		}
	}

	public bool inTransition { get { return transitState != TransitionState.IDLE; } }	// might want the underlying, but...

	// ------------------------------- Unity overrides --------------------------------

	void Awake()
	{
		mLaunchDone = true;
		if(mSink == null) mSink = gameObject.AddComponent<StandardFridgeSink>();

		if(Magnet == null)
		{
			Magnet = GetComponentInChildren<ColoredMagnet>();
			if(Magnet != null)
				Tx = Magnet.transform;
		}
		if(Tx == null)
		{
			Tx = Magnet == null ? transform : Magnet.transform;
		}
	}



	void Start()
	{
		// setup our path
		if(!mPathComputed && FridgeInput != null && Tx != null)
			RecomputePath();

		BaseRotation = Tx.localRotation;
		Vector3 lookAtPoint = FridgeInput.PhraseWordLookAtPoint; 
		Tx.LookAt(lookAtPoint);
		LaunchRotation = Tx.localRotation;

		// Mirror the launch rotation's y angle
		Vector3 eula = LaunchRotation.eulerAngles;
		LaunchRotation = Quaternion.Euler(eula.x, -eula.y, eula.z);
		
		Tx.localRotation = BaseRotation;

		Messenger.Register(typeof (MessagePhraseAreaSelection), gameObject);
		Messenger.Register(typeof (MessagePhraseWordSelected), gameObject);
		Messenger.Register(typeof (MessageWordSolved), gameObject);
	}

	void Update()
	{
		if(mLaunchDone) return;
		mElapsed += Launched ? Time.deltaTime : -Time.deltaTime;
		mElapsed = Mathf.Clamp (mElapsed, 0.0f, FridgeInput.EllipsePathTime);
		float interpolant = LaunchInterpolant;
		Vector3 pos = mPath.GetPosition(interpolant);

		Tx.localPosition = pos;

		Tx.localRotation = Quaternion.Slerp (BaseRotation, LaunchRotation, interpolant * interpolant);

		if(interpolant <= 0.0f && !Launched) 
		{
			mLaunchDone = true;
		}
		else if(interpolant >= 1.0f && Launched) 
		{
			mLaunchDone = true;
		}

	}

	private void ForceStopLaunch()
	{
		mLaunchDone = true;
		mLaunched = false;
		Tx.localRotation = BaseRotation;
		Tx.localPosition = PathStart;
	}

	// ------------------------------- Private members --------------------------------

	public void SetFridge(FridgePhraseInput inp, bool recomputePath, Transform overrideTx)
	{
		FridgeInput = inp;
		
		if(overrideTx != null) 
			Tx = overrideTx;
		if(recomputePath)
		{
			if(Tx == null)
				Debug.LogError("SetFridge requested recompute path when magnet not yet set.");
			else
				RecomputePath();
		}
	}
	
	private void RecomputePath()
	{
		mPath = new CubicBSpline3(FridgeInput.EllipseWordPathPoints);
		
		Vector3 localPos = Tx.localPosition;
		Vector3 pos = Tx.position;

		// fix up the elliptical center to be at the point in the fridge the magnet is sliding down into (in our Y)
		Vector3 center = ComputeEllipticalCenter(pos.y);

		float eX = (center - pos).magnitude;
		float eY = FridgeInput.EllipsePathHeight * PlayAreaConstants.playAreaHeight;
		Vector3 eXdir = (pos - center).normalized;
		Vector3 eYdir = Vector3.up;

		float angleMax = FridgeInput.EllipseMaxAngle * (Mathf.PI * 0.5f);
		float numPointsM1 = (float)(FridgeInput.EllipseWordPathPoints-1);
		for(int ii=0;ii<FridgeInput.EllipseWordPathPoints;++ii)
		{
			float angle = (float)ii / numPointsM1 * angleMax;
			Vector3 ellipsePos = (eXdir * eX * Mathf.Cos(angle)) + (eYdir * eY * Mathf.Sin(angle));
			Vector3 rel = center + ellipsePos - pos;
			mPath.SetControlPoint(ii, localPos + rel);
		}		
		mPathComputed = true;
	}

	private Vector3 ComputeEllipticalCenter(float yHeight)
	{
		// compute center
		float midX = (FridgeInput.AreaLeft + FridgeInput.AreaRight) * 0.5f;
		return new Vector3(midX, yHeight, 
		                   PlayAreaConstants.playAreaHeight * FridgeInput.EllipseWordEndPosDistance);
	}

	public void BounceWord()
	{
		if(transitState == TransitionState.IDLE && this.gameObject.activeInHierarchy)
		{
			Vector3 scale = Magnet.transform.localScale;
			iTween.PunchScale(Magnet.transform.gameObject, iTween.Hash("amount", scale * 0.333f,
			                                                           "time", MagnetMaker.FridgeHint.FridgeHintBounceTime));
		}
	}
	
	private void ResetLaunch()
	{
		mElapsed = 0f;
		mLaunched = false;
		StopOutline ();
		mLaunchDone = false;
	}

#if DEBUG
	private void  OnDrawGizmos()
	{
		if(mPathComputed)
		{
			Gizmos.color = Color.black;
			int numControls = mPath.GetNumControlPoints();
			for(int ii=1;ii<numControls;++ii)
			{
				Gizmos.DrawLine(mPath.GetControlPoint(ii-1), mPath.GetControlPoint(ii));
			}
			Gizmos.DrawSphere(mPath.GetControlPoint(numControls - 1), 0.1f);
		}
	}
#endif

	// -----------------------------------    Messages      ---------------------------

	void _PhraseAreaSelection(MessagePhraseAreaSelection msg)
	{
		if(this != msg.Word)
			Launched = false; 
	}

	void _PhraseWordSelected(MessagePhraseWordSelected msg)
	{
		PhraseWord wrd = msg.Word;
		if(wrd == null)
		{
			StopOutline();
		}
		else
		{
			if(wrd == OwnerWord)
			{
				// Run the selection clue check only once at least 3 seconds of play have passed.
				if (wrd != null && wrd.RequiresSelectionCheck) {
					float waitTime = 3f;
					float playTime = GameStateManager.GameFlow.PlayTime;
					if(playTime < waitTime) {
						StartCoroutine(
							DelayedSelectionCheck(wrd, (waitTime - playTime))
							);
					}
					else {
						// Check to see if we still haven't completed the game
						if (PhraseObject.ActivePhrase != null && !PhraseObject.ActivePhrase.IsComplete) {
							wrd.PerformSelectionClueCheck();
						}
					}
				}

				if(mBorder == null)
				{
					AddOutline();
					NotifyAreaSelection();
				}
				else if(!mBorder.OutlineActive)  // only send selected notice if hidden
				{
					mBorder.OutlineActive = true;
					NotifyAreaSelection();
				}
			}
			else
			{
				StopOutline();
			}
		}
	}

	private IEnumerator DelayedSelectionCheck(PhraseWord pw, float delay) {
		// Wait for delay
		yield return new WaitForSeconds(delay);
		// Check to see if we still haven't completed the game ...
		if (PhraseObject.ActivePhrase != null && !PhraseObject.ActivePhrase.IsComplete) {
			pw.PerformSelectionClueCheck();
		}
	}
	
	void _WordSolved(MessageWordSolved msg)
	{
		PhraseWord wrd = msg.Word;
		if(wrd == OwnerWord)
		{
			PerformUnveiling(wrd.VisibleText); // no error message for clientLogic on this

			ShootingStars stars = PlayAreaConstants.Stars;
			if(stars != null)
			{
				int numStars = PowerManager.ShootingStars.StarsToFire;

				if(numStars > 0)
				{
					if(numStars == 1)
					{
						Vector3 left = interfacePos;
						Vector3 right = left;
						left.x -= magnetWidth * 0.35f;
						right.x += magnetWidth * 0.35f;							
						stars.Fire(left, right, numStars, 0f);
					}
					else
					{
						Vector3 left = interfacePos;
						Vector3 right = left;
						left.x -= magnetWidth * 0.45f;
						right.x += magnetWidth * 0.45f;						
						stars.Fire(left, right, numStars, 0f);
					}
				}
			}
		}
	}

	public void PerformUnveiling(string text, MagnetTextContents.FlipColorSetter color = null)
	{
		// to reveal the fake word under a phrase word.
		MagnetTextContents text_store = Magnet.GetComponentInChildren<MagnetTextContents>();
		text_store.FlipText(text,  MagnetMaker.TextMagParams.ChangeWordFlipTime, color);
		StartCoroutine(DoPosDestroy(MagnetMaker.TextMagParams.ChangeWordFlipTime * 0.5f));
	}

	private IEnumerator DoPosDestroy(float delay)
	{
		yield return new WaitForSeconds(delay);
		DestroyPartOfSpeech();
		yield break;
	}

	// ---------------------------------------------------------------------------
	// ---------------------------------------------------------------------------
	// FingerHoldable overrides

	public bool BeginHold(FingerHoldNotifier notifier)
	{
		Launched = true;
		return true;	
	}
	
	public void EndHold(FingerHoldNotifier notifier, bool fingerDown)
	{
		Launched = false;
		
		if(!fingerDown && !IsTapped())
			SendPhraseWordSelected();
	}



	//---------------------------------------------------------------
	// tap

	public override void ReceiveTap(int fingerIndex, Vector2 fingerPos)
	{
		if(FridgeFreezerInput.IsOverride(this))
			Tap(null);
	}

	public bool Tap(FingerHoldNotifier notifier)	// all custom begin taps override the interface version
	{
		if(!IsTapped())
		{
			NotifyAreaSelection();	// makes sure it's lit
			SendPhraseWordSelected();
		}

		return true;
	}

	public void NotifyAreaSelection()
	{
		new MessagePhraseAreaSelection(this);
	}
	
	public void NotifyAreaSelectionAndOutline()
	{
		new MessagePhraseAreaSelection(this);
		AddOutline();
	}

	//---------------------------------------------------------------	
	// taps and filling

	public bool IsTapped() // shouldn't need to check the sink, actually...
	{
		return mBorder ? mBorder.OutlineActive : false;
	}

	public Collider _Collider { get { return gameObject.collider; } }

	public void SendPhraseWordSelected()
	{
		new MessagePhraseWordSelected(OwnerWord);
		CurrentlySelected = this;
		AddOutline();
	}

	// ------------------------------- outline members --------------------------------

	private void AddOutline()
	{
		if(mBorder == null)
		{
			mBorder = MagnetOutlineBorder.Factory(transform, PathStart, Quaternion.identity);

			// Disable fade in and out fo the border ...
			mBorder.AnimateOnComplete = false;
				
			// HACKY
			if (Magnet != null)
			{
				mBorder.OverrideHeight = Magnet.magnetHeight;
				mBorder.OverrideWidth = Magnet.magnetWidth;
			}
			else {
				mBorder.OverrideHeight = 0.7f;
				mBorder.OverrideWidth = 3.1f;
			}
		}
		mBorder.OutlineActive = true;
	}

	private void StopOutline()
	{
		if(mBorder == null) return;
		mBorder.OutlineActive = false;
	}

	private void KillOutline()
	{
		if(mBorder == null) return;
		mBorder.Clear();
	}

	private void SetupPartOfSpeech(PhraseWord word)
	{
		// word.PartOfSpeech below is almost guaranteed to crash if it happens
		if(word.IsSolved) return;
		
		string pos = word.PartOfSpeech;
		Transform tx = Object.Instantiate(MagnetMaker.SansBlack) as Transform;
		PartOfSpeech = tx.GetComponent<TextMesh>();

		if(word.isCommon)
		{
			PartOfSpeech.text = "(common)";
		}
		else
		{
			PartOfSpeech.text = "(" + pos + ")"; 
		}

		tx.parent = Magnet.transform;
		float partOfSpeechScale = MagnetMaker.FridgeHint.SmallTextScale;
		tx.localScale = new Vector3(partOfSpeechScale, partOfSpeechScale, partOfSpeechScale);
		PartOfSpeech.anchor = TextAnchor.UpperLeft;
		
		Vector3 textMagSiz = Magnet.magnetSize;

		FontHeights heights = PlayAreaConstants.GetFontHeights("Sans");
		float xPos = MagnetTextContents.GetBorder(Magnet);
		xPos += heights.Whitespace(MagnetMaker.FridgePhrase.MagnetTextScale) * 2.25f;
		xPos -= (textMagSiz.x * 0.5f);

		float yPos = textMagSiz.z * 0.5f - PlayAreaConstants.ShToWorld ( 0.25f );
		yPos += heights.VacantSpaceAbove(partOfSpeechScale);
		Vector3 localPos = new Vector3(xPos, PlayAreaConstants.MagnetTextDepth, yPos);
		tx.localPosition = localPos;
	}
	
	private void DestroyPartOfSpeech()
	{
		if(PartOfSpeech != null)
		{
			Destroy(PartOfSpeech.gameObject);
			PartOfSpeech = null;
		}
	}

	// ------------------------------- Static methods --------------------------------

	public static FridgePhraseWord CreateInstances(PhraseWord word, ColoredMagnet cm = null, Transform parentTx = null)
	{
		if(cm == null)
		{
			return CreateInstances(new PhraseWord[] {word}, null, parentTx)[0];
		}
		else
		{
			return CreateInstances(new PhraseWord[] {word}, new ColoredMagnet[] {cm}, parentTx)[0];
		}
	}

	public static FridgePhraseWord[] CreateInstances(PhraseWord [] words, ColoredMagnet[] cm = null, Transform parentTx = null)
	{
		int numWords = words.Length;
		FridgePhraseWord[] wordes = new FridgePhraseWord[numWords];
		MagnetCreationParams[] magParams = new MagnetCreationParams[numWords];
		string[] texts = new string[numWords];
		
		for(int ii=0;ii<numWords;++ii)
		{
			ColoredMagnet magnet = (cm == null) ? null : cm[ii];

			if(magnet == null)
			{
				// hmm.  fridge hints need to be imported better, but: rings needed.
				int index = ii % MagnetMaker.FridgePhrase.Colors.Length;
				magnet = MagnetMaker.FridgePhrase.Colors[index];
				magParams[ii] = new MagnetCreationParams(magnet, 
				                                         MagnetMaker.FridgePhrase.MagnetTextScale, 

				                                         TextAnchor.LowerLeft, 
				                                         MagnetMaker.SansBlack);
			}
			// hacky.  damn.
			magParams[ii] = new MagnetCreationParams(magnet, 
			                                         MagnetMaker.FridgePhrase.MagnetTextScale, 
			                                         TextAnchor.LowerLeft, 
			                                         MagnetMaker.SansBlack);
			
			texts[ii] = words[ii].VisibleText;
		}

		int parKeyWordNum = PowerManager.PartOfSpeech.WordsToShow;
		
		// MagnetMaker.MakeMagnets can take magnets with no parent without problem, it's merely in-scene layout that's the issue
		
		MagnetController[] mags = MagnetMaker.Make(texts, magParams);
		
		for(int ii=0;ii<numWords;++ii)
		{
			// move this somewhere.  each class should be solely responsible for removing the collider.
			Object.Destroy(mags[ii].collider);
			
			GameObject go = new GameObject();
			FridgePhraseWord wrd = go.AddComponent<FridgePhraseWord>();			
			
			wrd.name = words[ii].Text + " PW";
			wrd.OwnerWord = words[ii];
			wrd.Magnet = mags[ii].Geometry as ColoredMagnet;
			wrd.SetFridge(MagnetMaker.FridgePhrase.PhraseInput, false, wrd.Magnet.transform);
			
			wrd.SetupSink(); // call directly because not set up yet

			if(ii < parKeyWordNum)
			{
				wrd.SetupPartOfSpeech(words[ii]);
			}
			
			// Let the controller know about this new parent as it's creating it
			mags[ii].transform.parent = wrd.transform;
			
			wordes[ii] = wrd;
		}
		
		return wordes;
	}

}
