using UnityEngine;
using System.Collections;

public class CluePowerManager : MonoBehaviour 
{
#pragma warning disable 169
	public float PostHeartEntranceDelay = 0.75f;		// when Hearts.Init is called, this is the delay before they show themselves
	public int PowerPurchasePrice = 3;
	public int PowerPurchaseAmount = 3;
#pragma warning restore 169
	
	public Transform CluePowerIcon;					// the actual heart icon
	public HeartManager Hearts;						// reference to the hearts
	
	public CluePowerPurchaseElement PurchaseCollider;	// cc will be used to tell if the player interacts with the hearts
	public BuyCoinsPurchaseElement CoinsPurchase;
	

	public int CurPower;							// the current Clue Power	
	public int PowerChangeStart;					// the old Clue Power (at the start of changing to the new value)
	public int DisplayPower;						// The power being show in display (a transitional value)

	public static int MAX_POWER = 99;				// Most you can have


	protected bool mSetup;							// whether the hearts are setup correctly
	private float mBusyRemainder;					// how much time is left for the hearts to be "busy" changing
	private float mChangeTime;						// this is the actual time it takes to change between hearts
	protected Vector3 mScale;						// the original scale of the heart object
	protected int mIconBounces = 0;					// the number of times the icon indicator has bounced
	protected TransitionState mTransit = TransitionState.IDLE;	// whether the hearts are transitioning in or out
	protected float mTransitInWait = 0f;			// when the hearts first show, all other transitions to the Clue Power are delayed

	private Vector3 mClueIconPos;					// the original position of the clue icon
	private Vector3 mClueTextPos;					// the original position of the clue power text

	protected Bounds mAreaBounds;					// these bounds describe where it is OK for the user to tap the hearts

	protected Transform CountTx;					// text describing the count of Clue Power [x8]
	protected TextMesh CountText;

	protected float mCountDuration;					// how long the count animation takes
	protected float mCountElapsed;					// how long the count has been happening
	protected float mCountScaleFactor;				// text scaling
	protected float mStartingCountScale;			// text origin scale
	protected bool mCountShowing;					// whether the count display is actually visible

	public bool isSetup
	{
		get { return mSetup; }
	}
	
	private float mCpLeftLine = -1f;
	private float mCpRightLineOne = -1f;
	private float mCpRightLineTwo = -1f;
	
	public float LeftLine
	{ get { return mCpLeftLine; }}
	public float RightLineOne
	{ get { return mCpRightLineOne; }}
	public float RightLineTwo
	{ get { return mCpRightLineTwo; }}
	public float BottomLine
	{ get { return Hearts.HeartBottomLine; }}
	public float TopLine
	{ get { return Hearts.HeartTopLine; }}
	
	public void ClearBounces()
	{
		mIconBounces = 0;
	}
	
	public bool Showing
	{ get { return mCountShowing; } }
	
	public bool isBusy
	{
		// if "busy" changing, hide the sounds icon
		get { return mCountShowing && (mChangeTime > 0f || inTransit); }
	}
	
	public float IconSz
	{
		// The icon is a third larger than the heart row height: a 0.3 tall row gives an icon about
		// 0.4.
		get { return (TopLine - BottomLine) * 1.333f; }
	}
	
	public bool inTransit
	{
		get { return mTransit != TransitionState.IDLE; }
	}

	public TransitionState transitState
	{
		get { return mTransit; }
	}

	public bool  transitioningIn
	{
		get { return mTransit == TransitionState.TRANSIT_IN; }
	}
	
	public bool countUpdating
	{
		get { return mChangeTime > 0f; }
	}
	
	public Bounds AreaBounds
	{
		get { return mAreaBounds; }
	}
	
	// Heart hook parametes are based on HearetManager values
	public float HookOutTime
	{ get { return HeartManager.HookOutTime; }}
	
	public float HookInTime
	{ get { return HeartManager.HookInTime; }}
	
	public iTween.EaseType HookOutEase
	{ get { return Hearts.HookOutEase; }}
	
	public iTween.EaseType HookInEase
	{ get { return Hearts.HookInEase; }}
	
	protected void ResetCounter( bool disable=true )
	{
		CurPower = 0;
		PowerChangeStart = 0;
		DisplayPower = 0;
		mCountDuration = 0f;
		mCountElapsed = 0f;
		// Without disable, or before CountTx exists, only the numbers are reset and the text keeps
		// its scale and visibility.
		if ( disable && CountTx != null )
		{
			mCountShowing = false;
			CountTx.localScale = new Vector3(mStartingCountScale, mStartingCountScale, mStartingCountScale);
			CountTx.gameObject.SetActive(false);
		}
	}
	
	public bool IsBouncing
	{ get { return mIconBounces > 0; } }

	// One-time setup from a Start()
	private void Awake()
	{
		
	}
	
	// Use this for initialization
	private void Start()
	{
		Messenger.Register(typeof(MessageHintApplied), gameObject);
		Messenger.Register(typeof(MessagePhraseSolved), gameObject);
		Messenger.Register(typeof(MessagePhraseDefeat), gameObject);
		Messenger.Register(typeof(MessageBounceCluePower), gameObject);
		Messenger.Register(typeof(MessageWordSolved), gameObject);
		Messenger.Register(typeof(MessageStorePurchase), gameObject);
	}
	
	// Update is called once per frame
	private void Update()
	{
		// The count only rolls while shown, and not until mTransitInWait has run out after a
		// hook-in.
		if ( mCountShowing && countUpdating )
		{
			mTransitInWait -= Time.deltaTime;
			// Clamped so the wait stays at zero once spent instead of going further negative.
			mTransitInWait = Mathf.Max(mTransitInWait, 0f);
			if ( mTransitInWait <= 0f )
			{
				UpdatePowerCount();
			}
		}
	}
	
	public void Show()
	{
		if ( mCountShowing ) { return; }	// ignore double-add
		if ( mTransit == TransitionState.TRANSIT_IN ) { return; }	// ignore 
		
		ClearBounces();
		HookIn();
	}
	
	public void Unshow()
	{
		if ( !mCountShowing ) { return; }	// no double-unshow
		if ( mTransit == TransitionState.TRANSIT_OUT ) { return; }

		ClearBounces();
		HookOut();
	}
	
	public void ForceUnshow()
	{
		// instantly set everything to false
		mCountShowing = false;
		mTransit = TransitionState.IDLE;
		CluePowerIcon.gameObject.SetActive(false);
		CountTx.gameObject.SetActive(false);
		ResetPowerCount();
		ClearPower();
		ClearBounces();
	}

	public void DelayedShow()
	{
		StartCoroutine(DoDelayedShow());
	}

	private IEnumerator DoDelayedShow()
	{
		yield return new WaitForSeconds(PostHeartEntranceDelay);
		Show();
		Hearts.DelayedIntroBank();
	}
	
	protected void SetCountText()
	{
		CountText.text = string.Format("x{0}", DisplayPower);
	}
	
	/// <summary>
	/// Assumes DisplayPower and PowerChangeStart already hold the value being rolled from. Only
	/// reached with mChangeTime above zero (Update checks countUpdating), so the division below
	/// never divides by zero.
	/// </summary>
	private void UpdatePowerCount()
	{
		// This method assumes that DisplayPower is already set to the "old" value that
		// it should increment from (or decrement from)
		
		mBusyRemainder = Mathf.Min(mBusyRemainder + Time.deltaTime, mChangeTime );
		
		// as a normalized time, t
		float t = mBusyRemainder / mChangeTime;
		
		// we want an ease-out here, sqrt will give that to us
		t = Mathf.Sqrt(t);

		// lerp from the start to the end at this time
		DisplayPower = (int)(Mathf.Lerp((float)PowerChangeStart, (float)CurPower, t) + 0.5f);
		// Example: rolling 0 to 9 over 0.6s, halfway gives t = sqrt(0.5) ≈ 0.707, Lerp ≈ 6.36,
		// +0.5 truncates to 6. The square root makes the count move fast early and settle slowly.
		SetCountText();

		// Once the full time has passed t is exactly 1, so DisplayPower has landed on CurPower
		// before the busy state is cleared.
		if ( mBusyRemainder >= mChangeTime )
		{
			ResetPowerCount();
		}		
	}
	
	private void ResetPowerCount()
	{
		mBusyRemainder = 0f;
		mChangeTime = 0f;
	}
	
	private void ClearPower()
	{
		int oldPower = CurPower;
		CurPower = 0;
		DisplayPower = 0;
		PowerChangeStart = 0;
	
		new MessageCluePowerChange(oldPower, CurPower);
	}
	
	public void AddPower(int power)
	{
		int oldPower = CurPower;
		CurPower += power;
		// Capped at MAX_POWER: 97 + 5 gives 99. Two digits at most is what the "x88" width
		// measurement allows for.
		CurPower = Mathf.Min(CurPower, MAX_POWER);
		
		SetupDisplayChange();

		new MessageCluePowerChange(oldPower, CurPower);
	}
	
	
	public void SubtractPower(int power)
	{
		int oldPower = CurPower;
		CurPower -= power;
		// Floored at zero: spending 3 with 2 left gives 0.
		CurPower = Mathf.Max(CurPower, 0);
		
		SetupDisplayChange();

		new MessageCluePowerChange(oldPower, CurPower);
	}
	
	public bool HasPower(int power)
	{
		return (CurPower >= power);
	}
	
	private void SetupDisplayChange()
	{
		// Starts from the shown value, not the old CurPower, so a change that arrives mid-roll
		// carries on from the visible number without a jump.
		PowerChangeStart = DisplayPower;
		CalculateChangeTime();
		
		// be busy
		mBusyRemainder = 0f;
	}
	
	private void CalculateChangeTime()
	{
		float dif = Mathf.Abs(CurPower - DisplayPower);
		
		// Duration grows with the square root of the gap: 9 points take 0.6s, 1 point 0.2s, 81
		// points 1.8s. A gap of zero gives zero, so no roll starts.
		mChangeTime = Mathf.Sqrt(dif) * 0.2f;
	}

	public void CreateTextResources()
	{
		// make a text object to count the Clue Power
		CountTx = Instantiate(MagnetMaker.SansBigBlack) as Transform;
		CountTx.parent = transform;
		CountText = CountTx.GetComponent<TextMesh>();

		float countScale = MagnetMaker.FridgeHint.PromptSubjectTextScale;		
		CountTx.localScale = new Vector3(countScale, countScale, countScale);
		
		CountText.anchor = TextAnchor.MiddleLeft;
		
	}
	
	public IEnumerator CalculatePositionAndBounds()
	{
		CreateTextResources();

		// get a proper position for the hearts
		// this will be where the last x is placed
		// from this, calculate back the width and position of the first heart and hearts area

		CountTx.position = new Vector3(100f, 100f, 100f);
		// Each wait lets the text renderer bounds update before they are read; when Hearts.Urgent
		// is set, everything runs in one frame.
		if ( !Hearts.Urgent ) yield return new WaitForEndOfFrame();

		Vector3 pos = HeartManager.instance.HeartPositionOnBoard(HeartManager.instance.MaxSpacedHearts, PlayAreaConstants.instance.MagnetDepth * 0.5f);
		float mid = pos.x + PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.MiniPromptBorderSh);

		// (These values will be useful for when we need to do the size computation)
		float sz = TopLine - BottomLine;
		float midZ = (TopLine + BottomLine) * 0.5f;

		float iconSz = IconSz;
		CluePowerIcon.localScale = new Vector3(iconSz, iconSz, iconSz);

		mCpLeftLine = mid - sz * 0.5f;
		
		// Set the position of the heart tag,  we'll assume the text will be that long
		mClueIconPos = new Vector3(mid, PlayAreaConstants.MagnetTextDepth, midZ);
		mScale = CluePowerIcon.localScale;

		// The position of the [x] tag
		float textLeft = mCpLeftLine + sz;		// "x" is one sz from the left line
		// "x88" is measured as the widest two-digit count to place the right edge of the area.
		CountText.text = "x88";
		float textMaxWidth = CountText.renderer.bounds.size.x;
		mClueTextPos = new Vector3( textLeft, PlayAreaConstants.MagnetTextDepth, midZ);

		// the right line when the count has two digits
		mCpRightLineTwo = textLeft + textMaxWidth + sz *0.5f;

		if ( !Hearts.Urgent ) yield return new WaitForEndOfFrame();

		// we really should calc the width of just one
		CountText.text = "x8";
		textMaxWidth = CountText.renderer.bounds.size.x;
		mCpRightLineOne = textLeft + textMaxWidth + sz *0.5f;

		if ( !Hearts.Urgent ) yield return new WaitForEndOfFrame();

		CountTx.localPosition  = new Vector3(0f, 0f 	, 0f);

		// the area bounds will be the distance between the starting left of the hearts and the maximum right
		Bounds hb = HeartManager.instance.HeartAreaBounds;
		// The tap area starts at the right edge of the hearts area.
		float left = hb.center.x + hb.extents.x;
		float right = HeartManager.instance.Right - PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.MiniPromptBorderSh);
		
		mAreaBounds.center = new Vector3((left + right) * 0.5f, hb.center.y, hb.center.z);
		mAreaBounds.size = new Vector3(right - left, hb.size.y, hb.size.z );
		
		PurchaseCollider.ResizeCollider();

		// Leaves the counter hidden, zeroed and idle before it is marked as set up.
		ForceUnshow();
		// we're setup correctly, because we intialized the data and call this routine from a row placment
		mSetup = true;
		
		if ( !Hearts.Urgent ) yield return new WaitForEndOfFrame();

		if ( HeartManager.Sounds )
		{
			HeartManager.Sounds.ResizeIcons(IconSz * 1.1f);
			if ( GameStateManager.instance.HideSoundIcons )
			{
				HeartManager.Sounds.Hide();
			}
		}
	}

	private void HookIn()
	{	
		Asserts.Assert(!inTransit);
		mCountShowing = true;
		mTransit = TransitionState.TRANSIT_IN;
		// The count holds still for 80% of HookInTime so it starts rolling only when the tag is
		// mostly in place.
		mTransitInWait = HookInTime * 0.8f;		// wait until the tag has mostly transited in

		GameObjectUtils.SetActiveRecursively(CountTx.gameObject, true);	
		GameObjectUtils.SetActiveRecursively(CluePowerIcon.gameObject, true);	
		
		SetCountText();

		// always set position, because the diagram doesn't animate
		float fromRow = PlayAreaConstants.FridgeSize.Top + PlayAreaConstants.ShToWorld(6f) - mClueTextPos.z;
		
		// The text starts fromRow further along z and MoveAdd by -fromRow brings it back to
		// mClueTextPos, so it always lands on the measured spot.
		Vector3 lp = mClueTextPos;
		lp.z += fromRow;
		CountTx.localPosition = lp;
		
		iTween.MoveAdd(CountTx.gameObject, 
		               iTween.Hash(
		                        "z", -fromRow,
		                        "time", HookInTime,
		                        "easetype", HookInEase,
		                        "space", Space.World)
		               );

		// The heart tag should appear a bit sooner than the count
		float iconDelay = HookInTime * 0.2f;
		lp = mClueIconPos;
		lp.z += fromRow;
		CluePowerIcon.localPosition = lp;
		
		iTween.MoveAdd(CluePowerIcon.gameObject, 
		               iTween.Hash(
		                        "z", -fromRow,
		                        "time", HookInTime,
		                        "easetype", HookInEase,
		                        "space", Space.World,
		                        "delay", iconDelay,
		                        "oncomplete", "OnHookInComplete",
		                        "oncompletetarget", gameObject)
		               );
	}
	
	private void HookOut()
	{
		Asserts.Assert(!inTransit);
		// mCountShowing stays true during the hook-out; it is cleared only when the icon's move
		// completes.
		mTransit = TransitionState.TRANSIT_OUT;
		
		float fromRow = PlayAreaConstants.FridgeSize.Top + PlayAreaConstants.ShToWorld(5f) - mClueTextPos.z;
		
		iTween.MoveAdd(CountTx.gameObject, 
		               iTween.Hash(
								
		                        "z", fromRow,
		                        "time", HookOutTime,
		                        "easetype", HookOutEase,
		                        "space", Space.World)
		               );

		// the icon disappars first (ease-in) so that the number looks like its going over the "cliff" when it leaves
		iTween.MoveAdd(CluePowerIcon.gameObject, 
		               iTween.Hash(
		                        "z", fromRow,
		                        "time", HookOutTime,
		                        "easetype", HookInEase,
		                        "space", Space.World,
		                        "oncomplete", "OnHookOutComplete",
		                        "oncompletetarget", gameObject)
		               );
		
	}
	
	private void OnHookInComplete()
	{
		mTransit = TransitionState.IDLE;
	}
	
	private void OnHookOutComplete()
	{
		// ForceUnshow also zeroes the power, so every completed hook-out leaves the counter at 0.
		ForceUnshow();
	}
	
	private int GetHintCost( HintType ht )
	{
		Transform hintTx = MagnetMaker.HintPrefab(ht);
		if ( hintTx != null )
		{
			FreezerHintNotice fhn = hintTx.GetComponent<FreezerHintNotice>();
			if ( fhn != null )
			{
				return fhn.Cost;
			}
		}
		// A missing prefab or FreezerHintNotice makes the hint cost nothing.
		return 0;
	}
	
	private void _HintApplied(MessageHintApplied msg)
	{
		// Only a newly bought hint that is not an auto clue is charged.
		if (msg.IsNewPurchase && !msg.IsAutoClue)
		{
			int hintCost = GetHintCost(msg.Hint);
			SubtractPower(hintCost);
		}
	}
	
	private void _PhraseSolved(MessagePhraseSolved msg)
	{
		Unshow();
	}
	
	private void _PhraseDefeat(MessagePhraseDefeat msg)
	{
		Unshow();
	}

	private void _WordSolved(MessageWordSolved msg)
	{
		int power = PowerManager.ExtraCluePower.SolveExtra;
		if (power > 0)
		{
			AddPower(power);
		}
	}
	
	// we picked up an powerup that gives us extra clue power
	private void _StorePurchase(MessageStorePurchase msg)
	{
		// going from 1 to 2 or 2 to 3 gets us more clue power
		if (PhraseObject.ActivePhrase == null || PhraseObject.ActivePhrase.IsSolved())
		{
			// Upgrades bought with no active or unsolved phrase add nothing.
			return;	// no effect unless there's an active phrase
		}
		
		if (msg.Equipment.Power == PowerType.EXTRA_CLUE_POWER)
		{
			// Only upgrade levels 1 and 3 add a point; every other level adds none here.
			if (msg.Equipment.UpgradeLevel == 1 || msg.Equipment.UpgradeLevel == 3)
			{
				AddPower(1);
			}
		}
	}
	
	private void _BounceCluePower(MessageBounceCluePower msg)
	{
		if (Showing)
		{
			bool isNewBounceAnim = !IsBouncing;
			// Takes the larger count rather than adding: a request for 3 while 2 remain leaves 3,
			// not 5.
			mIconBounces = Mathf.Max(mIconBounces, msg.Bounces);
			
			// if there was no active animation, start a new one (otherwise, the active animation will handle it through callback)
			if (isNewBounceAnim)
			{
				// Only starts an animation when none is running; a running chain picks up the new
				// count through OnBounceComplete.
				DoBounce();
			}
		}
	}
	
	private void OnBounceComplete()
	{
		mIconBounces = Mathf.Max(mIconBounces - 1, 0);
		// The chain ends when the count runs out or the counter is hidden.
		if (mIconBounces > 0 && Showing)
		{
			DoBounce();
		}
	}
	
	private void DoBounce()
	{
		Vector3 fromScale = mScale;
		// The punch is sized from the scale saved at setup, so each bounce has the same size.
		iTween.PunchScale(CluePowerIcon.gameObject,
							iTween.Hash(
		                            "amount", fromScale * (HeartManager.instance.CostHeartBounceScale * 0.5f),
		                            "time", HeartManager.instance.CostHeartBounceTime,
		                            "oncomplete", "OnBounceComplete",
		                            "oncompletetarget", gameObject)
							  );
	}
}
