/*
 * Shows the bank balance as a coin plus a right-anchored number that rolls toward
 * BankManager.MoneyBalance. Update detects a changed balance, GrabUpdate starts a timed roll from
 * the value on screen, and PerformShowUpdate steps the number each frame. Rises punch the money
 * scale and play a sound, and falls emit dollar particles. A flare orbits the bank during
 * increases, and MakeBank builds the object hierarchy and registers the display with BankManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class BankDisplay : MonoBehaviour {
	public Transform BalanceTx;
	public Vector3 BankSize; // extents, so the size is 2x
	public ParticleSystem DollarDropper;
	protected GameObject DollarGo;
	
	/// <summary>
	/// Spreads DropCount emissions over DropTime seconds, emitting only the whole particles newly
	/// due on each Update. With DropCount 30 and DropTime 1, going from Elapsed 0.5 to 0.75 raises
	/// the due count from 15 to 22 (22.5 truncated), so 7 are emitted and true is returned.
	/// </summary>
	public class DollarDrop {
		public int NumDropped;
		public int DropCount;
		public float Elapsed;
		public float DropTime;
		public void Reset() { NumDropped = 0; Elapsed = 0f; }
		public bool Update(ParticleSystem ps, float t) {
			float percentElapsed = Mathf.Min(Elapsed / DropTime, 1f);
			Elapsed += t;
			float nowPercentElapsed = Mathf.Min(Elapsed / DropTime, 1f);
			int count = (int)(percentElapsed * DropCount);
			int nowCount = (int)(nowPercentElapsed * DropCount);
			ps.Emit(nowCount - count);
			NumDropped = nowCount;
			return nowCount > count;
		}
		public bool IsDone() { return Elapsed >= DropTime; }
	}
	protected List<DollarDrop> mDrops = new List<DollarDrop>();
	
	bool mIsBusy = false;
	float mBusyTime;

	public bool isBusy { get { return mIsBusy; } }

	public void MarkBusy(float busyDuration) {
		// Keeps the larger of FridgeFreezerInput.FridgeBusy's result and the time left, so a
		// shorter request never cuts an existing busy period; only ClearBusy and Update clear the
		// flag.
		mBusyTime = Mathf.Max(FridgeFreezerInput.FridgeBusy(busyDuration), mBusyTime);
		mIsBusy |= mBusyTime > 0f;
	}

	public void ClearBusy() { mBusyTime = 0f; mIsBusy = false; }
	
	public float Left { get { return transform.localPosition.x - BankSize.x * 0.5f; } }
	public float Bottom { get { return transform.localPosition.x - BankSize.z * 0.5f; } }

	public bool SkipFlareRelease;

	#region Balance Updates
	protected int mBalance;
	public int Balance { get { return mBalance; } set { mBalance = value; } }
	public Transform MoneyTx;
	public Transform CoinTx;
	public TextMesh BalanceText;
	
	protected int mGrabStart;
	protected int mLastGrabbedUpdate;
	protected int mShowingBalance;
	protected float mUpdateElapsed;
	protected float mTimeToUpdate;
	
	public void SetBalanceString(int balance) {
		mShowingBalance = balance;
		if (BalanceText != null) {
			// {0:n0} adds group separators, so the string length counted by UpdateCoinPosition
			// includes them.
			BalanceText.text = string.Format("{0:n0}", mShowingBalance);
			UpdateCoinPosition(BalanceText.text);
		}
	}
	
	protected float mBorderOffset;
	protected float mBalanceWidth;
	Vector3 mBalanceScale;
	
	int mBankDigits = -1;
	/// <summary>
	/// Centres coin and number side by side, recomputing only when the character count changes.
	/// With 5 characters, scaled glyph width 1, space 0.5 and coin scale 2, the total width is 7.5,
	/// so the coin sits at -2.75 and the right-anchored text ends at 3.75.
	/// </summary>
	void UpdateCoinPosition(string balance) {
		if (CoinTx == null) {
			return;
		}
		
		int len = balance.Length;
		if (len != mBankDigits) {
			FontHeights fh = PlayAreaConstants.GetFontHeights("SansBig");
			float ballScale = mBalanceScale.x;
			float characterWidth = fh.XWidth * ballScale;
			float spaceWidth = fh.SpaceWidth * ballScale;
			float digitsWidth = len * characterWidth + spaceWidth;
			float coinScale = CoinTx.localScale.x;
			float halfCoinScale = coinScale * .5f;
			float width = digitsWidth + coinScale;
			float xPosCoin = width * -.5f + halfCoinScale;
			float xPosBalance = width * .5f;
			CoinTx.localPosition = new Vector3(xPosCoin, PlayAreaConstants.MagnetTextDepth, 0f);
			BalanceTx.localPosition = new Vector3(xPosBalance, PlayAreaConstants.MagnetTextDepth, 0f);
		}
		mBankDigits = len;
	}
	
	/// <summary>
	/// One glyph per digit plus one more glyph and a space, negated: 3 digits, glyph 1 and space
	/// 0.5 give -4.5.
	/// </summary>
	public static float CoinOffset(FontHeights fh, float scale, int moneyDigits) {
		float characterWidth = fh.XWidth * scale;
		float spaceWidth = fh.SpaceWidth * scale;
		return (moneyDigits + 1) * -characterWidth - spaceWidth;
	}
		
	public static float DisplayHeight { get { return HeartManager.Clues.IconSz * 1.05f; } }
		
	/// <summary>
	/// Zeroing both timers and matching mLastGrabbedUpdate means the next Update neither starts nor
	/// continues a roll.
	/// </summary>
	public void ClearBankUpdate() {
		SetBalanceString(BankManager.MoneyBalance);
		mUpdateElapsed = 0f;
		mTimeToUpdate = 0f;
		mLastGrabbedUpdate = BankManager.MoneyBalance;
	}
	#endregion

	#region Counter Rolls
	protected float mCountDuration;
	protected float mCountElapsed;
	protected float mCountScaleFactor;
	protected PunchParams mPunchParams;
	bool mPunchingCount;
	protected float mPunchTurnover = 2f/3f;
	bool mInsufficientPunching = false;
	float mPunchAmount;
	
	public bool isPunching { get { return mPunchingCount; } }
	public bool isShowing { get { return gameObject.activeInHierarchy; } }
	
	public void ResetCounter() {
		mCountDuration = 0f;
		mCountElapsed = 0f;
		mPunchingCount = false;
		if (MoneyTx != null) {
			MoneyTx.localScale = Vector3.one;
		}
	}
	
	void OnDeactivate() {
		ClearDrops();
		if (DollarDropper) {
			DollarDropper.gameObject.SetActive(false);
		}
	}
	void ClearDrops() {
		mDrops.Clear();
	}
		
	protected void Start() {
		Messenger.Register(typeof(MessageBounceCoins), gameObject);
	}

	/// <summary>
	/// Rolls from the value on screen, so a change mid-roll continues from where the number is.
	/// Duration is sqrt(diff)*0.25 s, divided past 50 by the fourth root of (diff-50)*0.05: a
	/// difference of 16 takes 1 s, 100 about 1.99 s, and rises take 1.5 times longer.
	/// </summary>
	void GrabUpdate() {
		SetupDollarDropper();
		
		mLastGrabbedUpdate = BankManager.MoneyBalance;
		mGrabStart = mShowingBalance;
		int diff = Mathf.Abs(mShowingBalance - mLastGrabbedUpdate);
		float divisor = 1f;
		if (diff > 50) {
			divisor = Mathf.Max(1f, Mathf.Sqrt(Mathf.Sqrt((diff-50) * 0.05f)));
		}
		mTimeToUpdate = Mathf.Sqrt(diff) * (0.25f / divisor);
		mUpdateElapsed = 0f;
		
		// grab flare for duration of update, if value went up
		if (mLastGrabbedUpdate > mGrabStart) {
			mTimeToUpdate *= 1.5f;
			AcquireFlare();
		}
	}

	/// <summary>
	/// Only called while mUpdateElapsed &lt; mTimeToUpdate, so the divisor is positive. The square
	/// root front-loads the roll: going from 100 toward 200, a quarter of the time already shows
	/// 150.
	/// </summary>
	void PerformShowUpdate() {
		mUpdateElapsed += Time.deltaTime;
		float percentElapsed = Mathf.Min(mUpdateElapsed / mTimeToUpdate, 1f);
		percentElapsed = Mathf.Sqrt(percentElapsed);
		int diff = mLastGrabbedUpdate - mGrabStart;
		int showValue = mGrabStart + (int)(diff * percentElapsed);
		
		if (mShowingBalance > showValue) {
			if (DollarDropper) { DollarDropper.Emit(mShowingBalance - showValue); }
		} else if (showValue > mShowingBalance) {
			PunchBank(false, 1f);
			// The step that reaches the live balance plays the ring with its own delay, pitch and
			// volume; earlier rises play AddCash.
			if (showValue == BankManager.MoneyBalance) {
				PlayOptions opts = new PlayOptions(true);
				opts.Delay = 0.15f;
				opts.Pitch = 0.95f;
				opts.Volume = 1.25f;
				opts.AutoRelease = true;
				AudioMixer.Play("BankRing", opts);
			} else {
				AudioMixer.Play("AddCash");
			}
		}
		SetBalanceString(showValue);

		if (!SkipFlareRelease && mUpdateElapsed >= mTimeToUpdate) {
			ReleaseFlare();
		}
	}

	protected void Update() {
		if (mLastGrabbedUpdate != BankManager.MoneyBalance) {
			GrabUpdate();
		} else if (mUpdateElapsed < mTimeToUpdate) {
			PerformShowUpdate();
		}
		// The check runs before the decrement, so the flag drops one frame after the timer hits
		// zero.
		if (isBusy) {
			if (mBusyTime <= 0f) {
				mIsBusy = false;
			}
			mBusyTime = Mathf.Max(0f, mBusyTime - Time.deltaTime);
		}
	}
	
	/// <summary>
	/// Restores scales and snaps to the live balance, so a re-shown display does not roll from a
	/// stale value.
	/// </summary>
	void OnEnable() {
		ResetCounter();
		transform.localScale = Vector3.one;
		mInsufficientPunching = false;
		if (BalanceText != null) {
			BalanceText.transform.localScale = mBalanceScale;
		}
		ClearBankUpdate();
	}

	/// <summary>
	/// Stopping the tweens can skip OnPunchComplete, so its flag is cleared here too.
	/// </summary>
	void OnDisable() {
		ClearBusy();
		mInsufficientPunching = false;
		iTween.Stop(gameObject);
	}
	
	/// <summary>
	/// Ignored while a punch runs. The tween runs from 0 to 2 so UpdatePunch can fold it into a
	/// swell and return; scaleFactor scales both size and duration.
	/// </summary>
	public void PunchBank(bool playSound, float scaleFactor = 1) {
		if (isPunching || mInsufficientPunching) { return; }
		if (playSound) { AudioMixer.Play("ActionDenied"); }
		mPunchAmount = BankManager.instance.InsufficientFundsPunchAmount * scaleFactor;
		float punchTime = BankManager.instance.InsufficientFundsPunchTime * scaleFactor;
		mInsufficientPunching = true;
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 2, "time", punchTime, 
			"easetype", iTween.EaseType.easeInOutQuad, "onupdate", "UpdatePunch", 
			"onupdatetarget", gameObject, "oncomplete", "OnPunchComplete", "oncompletetarget", gameObject));
	}
	
	void UpdatePunch(float s) {
		// With an amount of 0.2, s = 1.5 folds to 0.5, giving a scale of 1.1.
		if (s > 1f) { s = 2f - s; }
		Vector3 sz = Vector3.one * (1f + s*mPunchAmount);
		MoneyTx.localScale = sz;
	}
	
	void OnPunchComplete() {
		mInsufficientPunching = false;
		MoneyTx.localScale = Vector3.one;
	}

	#endregion
	
	protected void SetupDollarDropper() {
		if (!DollarDropper) { return; }
		Vector3 coinPosition = CoinTx.position;
		float offset = CoinTx.localScale.x * 0.10f;
		coinPosition.x += offset;
		Vector3 directionToCamera = (PlayAreaConstants.instance.Cam.transform.position - coinPosition).normalized;
		coinPosition += directionToCamera * 1.5f;
		Transform go = DollarDropper.transform;
		go.position = coinPosition;
		if (DollarGo == null) {
			DollarGo = DollarDropper.gameObject;
		}
		DollarGo.SetActive(true);
	}
	
	/// <summary>
	/// Balance is stored while the shown number rolls separately in Update. A positive change
	/// queues three particles per unit over sqrt(change)*0.15 s: a change of 16 gives 48 particles
	/// over 0.6 s.
	/// </summary>
	public void UpdateDisplayValue(int value, int change, bool showfloatingText, int consecutiveCount) {
		Balance = value;

		if (change > 0 && DollarDropper) {
			DollarDrop newDrop = new DollarDrop();
			newDrop.DropCount = change*3;
			newDrop.DropTime = Mathf.Sqrt(change) * 0.15f;
			mDrops.Add(newDrop);
			SetupDollarDropper();
		}
		
		if (BankManager.instance.EnableFloatingText) {
			if (showfloatingText && change > 0) {
				Transform floating = Instantiate(BankManager.instance.DepositFloatingText) as Transform;
				Floating3DText text = floating.GetComponent<Floating3DText>();
				text.text = string.Format("{0:n0}", change);
				// Consecutive deposits brighten and enlarge the text by sqrt(2*count); green is
				// raised on a 0-255 scale and capped at full.
				float fconsc = Mathf.Sqrt(consecutiveCount*2);
				float extraGreen = fconsc * BankManager.instance.FloatingTextExtraGreen;
				float extraScale = fconsc * BankManager.instance.FloatingTextScaleUp;
				Material rendMaterial = floating.renderer.material;
				Color col = rendMaterial.color;
				col.g = Mathf.Min((col.g * 255f + extraGreen)/255f, 1f);
				floating.renderer.material.color = col;
				text.ScaleFactor += extraScale;
				float hwidth = text.renderer.bounds.extents.x;
				float twitterSpacing = PlayAreaConstants.ShToWorld(MagnetMaker.FridgeHint.TwitterTitleSpacingSh);
				Vector3 bankPos = transform.localPosition;
				// Ends the text just left of the bank: the left edge minus the spacing minus the
				// text's half width.
				bankPos.x = Left - twitterSpacing - hwidth;
				bankPos.y += BankManager.instance.FloatingInFront;
				float floatingDepth = PlayAreaConstants.ShToWorld(BankManager.instance.FloatingInFront);
				text.FloatDistanceSh.y = floatingDepth;
				floating.localPosition = bankPos;
			}
		}		
	}
	
	public void DeactivateDisplay() {
		gameObject.SetActive(false);
		ReleaseFlare();
	}

	public void AcquireFlare() {
		// Holds at most one flare, and none when ShowFlareOnAddMoney is off.
		if (Flare == null && BankManager.instance.ShowFlareOnAddMoney) {
			Flare = PlayAreaConstants.Flares.NextFlare;
			Flare.BeginOrbit(transform, BankSize);
		}
	}
	
	public void ReleaseFlare() {
		if (Flare != null) {
			Flare.EndOrbit();
			Flare = null;
			SkipFlareRelease = false;
		}
	}
		
	public FlareOrbit Flare = null;
	protected void _BounceCoins(MessageBounceCoins msg) {
		Vector3 scale = CoinTx.localScale;
		iTween.PunchScale(CoinTx.gameObject, iTween.Hash("amount", scale*HeartManager.instance.CoinBounceScale, "time", HeartManager.instance.CostHeartBounceTime));
	}

	/// <summary>
	/// Temporarily renders MaximumMoney to measure the widest balance and restores the text. It
	/// then adds a glyph, a space, textOffset and coinWidth, and it reads mBalanceScale, which
	/// MakeBank sets first.
	/// </summary>
	float BackgroundWidth(TextMesh t, float textOffset, float coinWidth) {
		string saved = t.text;
		t.text = BankManager.instance.MaximumMoney.ToString();
		float width = t.renderer.bounds.size.x;
		float ballScale = mBalanceScale.x;
		FontHeights fh = PlayAreaConstants.GetFontHeights("SansBig");
		float characterWidth = fh.XWidth * ballScale;
		float spaceWidth = fh.SpaceWidth * ballScale;
		float space = characterWidth + spaceWidth;
		width += space + textOffset + coinWidth;
		t.text = saved;
		return width;
	}
		
	/// <summary>
	/// Builds a root under BankManager with coin and text children, sizing the coin to 92.5% of
	/// DisplayHeight. SetBalanceString runs before CoinTx is assigned, so it only sets the text and
	/// the coin layout waits for a later call. The root stays inactive unless startActive.
	/// </summary>
	public static BankDisplay MakeBank(bool startActive = false) {
		Transform moneyTx = new GameObject().transform;
		moneyTx.parent = BankManager.instance.transform;
		moneyTx.name = "BankDisplay";

		// money coin
		Transform coinTx = Instantiate(BankManager.instance.CoinPrefabTx) as Transform;
		coinTx.parent = moneyTx;
				
		// balance
		Transform balanceTx = Instantiate(MagnetMaker.SansBigBlack) as Transform;
		TextMesh balanceTextMesh = balanceTx.GetComponent<TextMesh>();
		balanceTx.parent = moneyTx;

		BankDisplay bd = moneyTx.gameObject.AddComponent<BankDisplay>();
		bd.BalanceTx = balanceTx;
		bd.BalanceText = balanceTextMesh;

		float dispHeight = DisplayHeight;
		
		balanceTextMesh.anchor = TextAnchor.MiddleRight;
		float borderOffset = PlayAreaConstants.ShToWorld(BankManager.instance.DisplayTextRightOffsetSh);
		bd.mBorderOffset = borderOffset;
		bd.mBalanceScale = BankManager.instance.BalanceTextDimensions;
		balanceTx.localScale = BankManager.instance.BalanceTextDimensions;
		float buttonSz = dispHeight;
		float ballScale = buttonSz * 0.925f;
		coinTx.localScale = new Vector3(ballScale, ballScale, ballScale);

		float height = PlayAreaConstants.instance.MagnetDepth;
		float width = BankManager.instance.DisplayWidth;
		float leftOver = bd.BackgroundWidth(balanceTextMesh, borderOffset, ballScale);
		bd.mBalanceWidth = leftOver;

		float balanceCenter = ( width*0.5f - borderOffset );
		moneyTx.localPosition = new Vector3(balanceCenter, 0f, 0f);
		balanceTx.localPosition = new Vector3(0f, PlayAreaConstants.MagnetTextDepth, 0f);
		balanceTx.localScale = BankManager.instance.BalanceTextDimensions;
		
		bd.BankSize = new Vector3(width, height, dispHeight);
		bd.Balance = BankManager.MoneyBalance;
		bd.SetBalanceString(BankManager.MoneyBalance);
		bd.mPunchParams = BankManager.instance.Punch;
		
		bd.MoneyTx = moneyTx;
		bd.CoinTx = coinTx;
		bd.mBalanceScale = balanceTx.localScale;
		
		if (!startActive) {
			moneyTx.gameObject.SetActive(false);
		}
		
		BankManager.instance.AddDisplay(bd);
		
		return bd;
	}
}
