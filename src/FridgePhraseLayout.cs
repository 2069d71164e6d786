/*
 * Places a phrase's word magnets in up to three rows on the fridge play area, sizes their tap
 * colliders, and moves them on and off the board. Start registers the object for phrase messages,
 * and the underscore-prefixed methods take those message types: they build FridgePhraseWord
 * instances, position them through StandardLayout, and start the intro, defeat or go-to-next
 * sequences. Requests to move the words in or out, or to select one, are queued as
 * FridgePhraseOperation objects. Update applies at most one of them per frame, and only while the
 * layout is not busy. Busy state combines a countdown set by MarkBusy with a lazy scan of each
 * word's sink animation.
 */
#define _DEBUG

using UnityEngine;
using System.Collections;

public class FridgePhraseLayout : MonoBehaviour {
	/// <summary>
	/// Words per row; the row count is ceil(n / 3), so 7 words give rows of 3, 3 and 1.
	/// </summary>
	public static int MAX_ROW_WIDTH = 3;

	protected float mBusyTime = 0;
	protected bool mRequireBusyCheck = false;

	public bool PlaySoundAndDelayIntro = false;
	public float SoundIntroDelayTime = 0.6f;

	/// <summary>
	/// Keeps the larger of the pending countdown and the value FridgeFreezerInput.FridgeBusy
	/// returns, so a short request never cuts a longer one. Any positive result also arms the
	/// word-animation scan that CheckBusy runs after the countdown expires.
	/// </summary>
	public void MarkBusy(float busyDuration) {
		mBusyTime = Mathf.Max(FridgeFreezerInput.FridgeBusy(busyDuration), this.mBusyTime);
		mRequireBusyCheck |= (mBusyTime > 0f);
	}
	public bool isBusy {
		get {
			if (mBusyTime > 0) {
				// Quick out. Often hit.
				return true;
			}
			else if (!mRequireBusyCheck) {
				// Slightly less quick out. Occasionally hit.
				return false;
			}
			return CheckBusy();
		}
	}
	/// <summary>
	/// Returns true while any word's sink animation is busy. Once none is, it clears the flag, so
	/// later calls return false without scanning until MarkBusy arms it again.
	/// </summary>
	public bool CheckBusy() {
		if (!mRequireBusyCheck || Words == null) {
			return false;
		}
		foreach (FridgePhraseWord w in Words) {
			if(w.SinkAnim.IsBusy) {
				return true;
			}
		}
		mRequireBusyCheck = false;
		return false;
	}

	protected bool mAwaitingEnd = false;
	protected bool mOnBoard = false;
	public bool OnBoard {
		get {
			return mOnBoard;
		}
	}

	/// <summary>
	/// These are fractions of the input area's height; oneOffset, twoOffset and threeOffset
	/// multiply them by AreaHeight to get world distances.
	/// </summary>
	public float OneLeftOffset;
	public float TwoLeftOffset;
	public float ThreeLeftOffset;
	public float HorizontalSpacing;
	public float VerticalSpacing;
	[System.Serializable]
	public class RowTops {
		public float First;
		public float Second;
		public float Third;
	}
	/// <summary>
	/// Indexed by row count minus one. Each entry holds row tops as fractions measured down from
	/// the top of the input area.
	/// </summary>
	public RowTops[] Rows = new RowTops[3];

	public FridgePhraseInput PhraseInput;

	public float oneOffset {
		get {
			return PhraseInput.AreaHeight * OneLeftOffset;
		}
	}
	public float twoOffset {
		get {
			return PhraseInput.AreaHeight * TwoLeftOffset;
		}
	}
	public float threeOffset {
		get {
			return PhraseInput.AreaHeight * ThreeLeftOffset;
		}
	}
	protected float mHSpacing = 0;
	public float hSpacing {
		get {
			// Zero means "not yet computed", so the spacing is worked out once and cached.
			if (mHSpacing == 0) {
				mHSpacing = PhraseInput.AreaHeight * HorizontalSpacing;
				float nOnScreenBricks = PlayAreaConstants.FridgeSize.Width / mHSpacing;
				
				// Don't let there be less than 32 items on screen.
				const float MIN_ON_SCREEN_PER_ROW_AT_MIN_SIZE = 32f;
				// Caps the spacing so at least 32 steps fit across the fridge. For example, width
				// 64 with a computed spacing of 4 gives 16 steps, so the spacing becomes 64 / 32 =
				// 2.
				if (nOnScreenBricks < MIN_ON_SCREEN_PER_ROW_AT_MIN_SIZE) {
					mHSpacing = PlayAreaConstants.FridgeSize.Width / MIN_ON_SCREEN_PER_ROW_AT_MIN_SIZE;
				}
			}
			return mHSpacing;
		}
	}
	public float vSpacing {
		get {
			return PhraseInput.AreaHeight * VerticalSpacing;
		}
	}
	/// <summary>
	/// rowCount is the Rows index (row count minus one), and any row index of 2 or more uses Third.
	/// For example, fraction 0.25, AreaHeight 8 and AreaBottom 0 give a top of 0.75 * 8 = 6.
	/// </summary>
	public float RowTop(int rowCount, int row) {
		RowTops rowOffsets = Rows[rowCount];
		float localTop;
		switch (row) {
		case 0:
			localTop = (1-rowOffsets.First) * PhraseInput.AreaHeight;
			break;
		case 1:
			localTop = (1-rowOffsets.Second) * PhraseInput.AreaHeight;
			break;
		default:
			localTop = (1-rowOffsets.Third) * PhraseInput.AreaHeight;
			break;
		}
		return PhraseInput.AreaBottom + localTop;
	}
	/// <summary>
	/// Each later row starts one hSpacing further right. A count of 3 or more uses ThreeLeftOffset.
	/// </summary>
	public float RowLeft(int numInRow, int rowIndex) {
		// Note: assumes all rows are low-left aligned.
		float rowShift = rowIndex * hSpacing;
		switch (numInRow) {
		case 1:
			return PhraseInput.AreaLeft + oneOffset + rowShift;
		case 2:
			return PhraseInput.AreaLeft + twoOffset + rowShift;
		default:
			return PhraseInput.AreaLeft + threeOffset + rowShift;
		}
	}
	/// <summary>
	/// Returns the highest top edge of any word, with z as the board's vertical axis. An empty
	/// Words gives float.MinValue.
	/// </summary>
	public float LayoutTop {
		get {
			float highestExtent = System.Single.MinValue;
			foreach (FridgePhraseWord w in Words) {
				float magHeightOffset = w.Magnet.magnetHeight * 0.5f; // Top edge of mag
				float magz = w.transform.position.z; // Center of magnet
				highestExtent = Mathf.Max(highestExtent, magHeightOffset + magz);
			}
			return highestExtent;
		}
	}
	
	public FridgePhraseWord[] Words;

	private bool mShowNewPuzzleMessage = false;
	public bool ShowNewPuzzleMessage {
		get { return mShowNewPuzzleMessage; }
		set { 
		   mShowNewPuzzleMessage = value; 
		}
	}
	
	// Display of 'new puzzle' message.
	public FridgeNewPuzzleDisplay NewPuzzleDisplay;

	public FridgeOutOfHeartsDisplay OutOfHearts;

	InputHandlerOperationQueue<FridgePhraseOperation> mOpQueue = new InputHandlerOperationQueue<FridgePhraseOperation>();

	/// <summary>
	/// Word to select after a solve, or null when none is pending. mGoToRemainder holds the seconds
	/// left before the selection, or -1 when idle.
	/// </summary>
	private PhraseWord mGoToWord = null;
	private float mGoToRemainder = -1; 

	private void Start() {
		var h = gameObject;
		Messenger.Register(typeof(MessagePhraseWordsReady), h);
		Messenger.Register(typeof(MessageTransitInPhraseWords), h);
		Messenger.Register(typeof(MessagePhraseSolved), h);
		Messenger.Register(typeof(MessageEndCurrentGame), h);
		Messenger.Register(typeof(MessagePreparePhraseWords), h);
		Messenger.Register(typeof(MessagePhraseDefeat), h);
		Messenger.Register(typeof(MessageWordSolved), h);
		Messenger.Register(typeof(MessagePhraseWordSelected), h);
	}

	protected virtual void Update() {
		// Tick the busy timer down.
		mBusyTime = Mathf.Max(mBusyTime - Time.deltaTime, 0);
		// Only one operation runs per frame, and only when not busy. An operation that calls
		// MarkBusy therefore holds back the next one until its animation ends.
		if (!mOpQueue.IsEmpty) {
			if (!isBusy) {
				var op = mOpQueue.Dequeue();
				op.Apply();
			}
		}

		// For handling a solve from Transit Goto
		if (mGoToWord != null) {
			mGoToRemainder -= Time.deltaTime;
			if (mGoToRemainder <= 0) {
				// The selection goes through the queue, so it waits behind any busy state. If no
				// word matches, the request carries null and does nothing when applied.
				RequestSelection(GetAssociatedWord(mGoToWord));
				ResetSolvedGoTo();
			}
		}
	}
	/// <summary>
	/// Builds and lays out the new words but leaves them inactive. A layout still waiting to end
	/// after a solve is destroyed first.
	/// </summary>
	private void _PreparePhraseWords(MessagePreparePhraseWords msg) {
		if (mAwaitingEnd) {
			DestroyLayout();
		}

		if (msg.Words == null) {
			return;
		}

		mAwaitingEnd = false;
		FridgePhraseWord[] newWords = FridgePhraseWord.CreateInstances(msg.Words);
		Words = newWords;
		Transform thisTrans = transform;
		foreach (var w in newWords) {
			w.transform.parent = thisTrans;
		}
		LayoutWords(newWords);
		SetupColliders(newWords);
		// Not on board yet, so transition them off.
		foreach (FridgePhraseWord item in Words) {
			item.gameObject.SetActive(false);
		}
		new MessagePhraseLaidOut(this);
	}
	/// <summary>
	/// Existing words are reused only if the list matches item by item on OwnerWord. For example,
	/// current [a, b] against a message with [a, c] is rebuilt.
	/// </summary>
	private void _PhraseWordsReady(MessagePhraseWordsReady msg) {
		if (msg.Words == null) {
			return;
		}

		mShowNewPuzzleMessage = msg.ShowNewPuzzleMsg;

		// Determine whether this is a layout of precisely the words we already have.
		bool sameWordset = Words != null && Words.Length == msg.Words.Length;
		// Only a same-length list can match; any other list is rebuilt.
		if (sameWordset) {
			for (int i = 0; i < Words.Length && sameWordset; ++i) {
				if (Words[i].OwnerWord != msg.Words[i]) {
					sameWordset = false;
				}
			}
		}
		// Only a different word set ends up with freshly created words here.
		if (!sameWordset) {
			// Replace with a freshly-created layout
			GameObjectUtils.DestroyChildrenOfType<FridgePhraseWord>(transform);
			FridgePhraseWord[] newWords = FridgePhraseWord.CreateInstances(msg.Words);
			Words = newWords;
			Transform thisTrans = transform;
			foreach (var w in newWords) {
				w.transform.parent = thisTrans;
			}
			LayoutWords(newWords);
			SetupColliders(newWords);
		}
		
		// Make sure the Phrase knows where we decided to lay out
		new MessagePhraseLaidOut(this);
		// With TransitIn the intro coroutine reveals the words; otherwise they stay hidden until a
		// transition brings them in.
		if (msg.TransitIn) {
			StartCoroutine(InitialTransitionIn());
		}
		else {
			// Not on board yet, so transition them off.
			foreach (FridgePhraseWord item in Words) {
				item.gameObject.SetActive(false);
			}
		}
	}

	private void _TransitInPhraseWords(MessageTransitInPhraseWords msg) {
		mShowNewPuzzleMessage = msg.ShowNewPuzzleMsg;

		StartCoroutine(InitialTransitionIn());
	}

	public void ClearPhraseWords() {
		Words = new FridgePhraseWord[0];
	}
	/// <summary>
	/// Hides every word and may show the new-puzzle display after the typing sound's delay. It then
	/// reveals the words from last to first, each one WordIntroDelay apart.
	/// </summary>
	IEnumerator InitialTransitionIn() {
		// Set all words to non-displayed state at the beginning.
		foreach (var w in Words) w.gameObject.SetActive(false);
		if (NewPuzzleDisplay && mShowNewPuzzleMessage) {
			float top = LayoutTop;
			float bot = PlayAreaConstants.FridgeSize.Bottom;
			float x = (PlayAreaConstants.FridgeSize.Left + PlayAreaConstants.FridgeSize.Right)*0.5f;
			// x is the fridge's horizontal centre, y the magnet depth, and z halfway between the
			// top of the words and the fridge bottom.
			Vector3 p = new Vector3(x,
				PlayAreaConstants.instance.MagnetDepth,
				(top+bot)*0.5f);

			AudioMixer.Play("NewPuzzleTyping");
			yield return new WaitForSeconds(SoundIntroDelayTime);
			
			NewPuzzleDisplay.BeginDisplay(p);
			PlaySoundAndDelayIntro = false;

			yield return new WaitForSeconds(0.65f);
		}
		// The busy time covers the sink transit plus one delay per word and one extra. For
		// example, 4 words, a delay of 0.1 and a transit of 0.5 give 0.5 + 5 * 0.1 = 1.0 s. It is
		// set only after the new-puzzle wait, so queued operations are not held during that wait.
		MarkBusy(FridgeFreezerInput.FridgeSink.TransitInTime + (Words.Length + 1) * MagnetMaker.FridgePhrase.WordIntroDelay);
		for (int i = Words.Length-1 ; i >= 0 ; i--) {
			yield return new WaitForSeconds(MagnetMaker.FridgePhrase.WordIntroDelay);
			Words[i].transitState = TransitionState.TRANSIT_IN;
		}
		mOnBoard = true;
	}
	/// <summary>
	/// Waits for 85% of the transit-in time. If the words are still on board, it taps the first
	/// word whose OwnerWord is the selected PhraseWord, so the new layout shows the same selection.
	/// </summary>
	IEnumerator IssueReselection() {
		// Re-select previously selected word if needed.
		// Need this for selecting word in NEW layout when showing up.

		// If we don't have any words, don't bother
		if (Words == null) {
			yield break;
		}
		
		yield return new WaitForSeconds(FridgeFreezerInput.FridgeSink.TransitInTime * 0.85f);
		// If we spent too long up, and the game was exited or a new one started, don't bother
		if (!OnBoard) {
			yield break;
		}
		
		foreach (FridgePhraseWord w in Words) {
			if (w.OwnerWord == PhraseWord.SelectedWord) {
				w.Tap(PhraseInput);
				break;
			}
		}
	}

	/// <summary>
	/// Only marks the layout. The words are destroyed later by the end-game message or by the next
	/// prepare message.
	/// </summary>
	private void _PhraseSolved(MessagePhraseSolved msg) {
		// Don't want to mess with the animation that shows individual words
		// being vanquished.  So wait until the end to destroy the layout.
		if (Words != null) {
			mAwaitingEnd = true;
		}
	}

	private void _EndCurrentGame(MessageEndCurrentGame msg) {
		if (mAwaitingEnd) {
			DestroyLayout();
		}
	}

	/// <summary>
	/// Clearing the queue stops pending transitions from running after Words is set to null.
	/// Resetting the busy time lets the next layout start at once.
	/// </summary>
	private void DestroyLayout() {
		GameObjectUtils.DestroyChildrenOfType<FridgePhraseWord>(transform);
		ClearOperationQueue();
		mBusyTime = 0;
		mOnBoard = false;
		Words = null;
		mAwaitingEnd = false;
	}

	private void _PhraseDefeat(MessagePhraseDefeat msg) {
		StartCoroutine(OnDefeat());
	}

	/// <summary>
	/// Unveils each unsolved word in red, one DefeatFlipTimeSpacing apart, with no wait after the
	/// last. Layout words are matched to phrase words by index. For example, 3 unsolved words, a
	/// spacing of 0.2 and a flip time of 0.5 mark busy for 2 * 0.2 + 0.5 = 0.9 s.
	/// </summary>
	IEnumerator OnDefeat() {
		PhraseObject po = PhraseObject.ActivePhrase;
		if (po == null) {
			yield break;
		}

		int nUnsolved = po.UnsolvedCount;
		if (nUnsolved <= 0) {
			yield break;
		}
		float busyTime = Mathf.Max(nUnsolved-1) * MagnetMaker.TextMagParams.DefeatFlipTimeSpacing + MagnetMaker.TextMagParams.ChangeWordFlipTime;
		MarkBusy(busyTime);

		int nFlipped = 0;
		for (int i = 0; i < po.Words.Length; ++i) {
			var word = po.Words[i];
			if (word.IsSolved) {
				continue;
			}
			Words[i].PerformUnveiling(word.Text, new MagnetTextContents.FlipColorSetter(Color.red));
			nFlipped++;
			if (nFlipped < nUnsolved) {
				yield return new WaitForSeconds(MagnetMaker.TextMagParams.DefeatFlipTimeSpacing);
			}
		}
	}

	/// <summary>
	/// When the current flow asks to advance on solve, this records the next unsolved word and
	/// starts the countdown that Update uses to select it.
	/// </summary>
	private void _WordSolved(MessageWordSolved msg) {
		if (GameStateManager.GameFlow.CurFlow == null) {
			Debug.Log("No cur flow");
			return;
		}
		if (!GameStateManager.GameFlow.CurFlow.GoToNextOnSolve(msg.Word.PhraseIndex)) {
			return;
		}

		var cp = PhraseObject.ActivePhrase;
		if (cp == null) {
			Debug.Log("No cur phrase");
			return;
		}
		mGoToWord = cp.GetNextUnsolvedWord(msg.Word);
		mGoToRemainder = MagnetMaker.FridgePhrase.NextWordTransitionTime;
	}

	private void _PhraseWordSelected(MessagePhraseWordSelected msg) {
		// If you've directed the fridge to go someplace while graphics were passing on screen,
		// Holding that order is no longer meaningful.
		ResetSolvedGoTo();
	}

	public void ResetSolvedGoTo() {
		mGoToWord = null;
		mGoToRemainder = -1;
	}


	/// <summary>
	/// The public transition methods only enqueue operations. The Prv methods do the work when the
	/// queue reaches them.
	/// </summary>
	public void TransitionIn() {
		// Use defaults of the sinks.
		mOpQueue.Enqueue(new Fp_TransitIn(SinkAnimation.MovementMode.VERTICAL, this));
	}
	public void TransitionIn(SinkAnimation.MovementMode mm) {
		mOpQueue.Enqueue(new Fp_TransitIn(mm, this));
	}
	public void TransitionOut() {
		// Use defaults of the sinks.
		mOpQueue.Enqueue(new Fp_TransitOut(SinkAnimation.MovementMode.VERTICAL, this));
	}
	public void TransitionOut(SinkAnimation.MovementMode mm) {
		mOpQueue.Enqueue(new Fp_TransitOut(mm, this));
	}
	public void RequestSelection(FridgePhraseWord fpw) {
		mOpQueue.Enqueue(new Fp_RequestSelection(fpw, this));
	}

	public void ClearOperationQueue() {
		mOpQueue.ClearQueue();
	}
	/// <summary>
	/// Does nothing if the words are already on board. This overload keeps each word's existing
	/// moveMode.
	/// </summary>
	public void PrvTransitionIn() {
		if (OnBoard) {
			return;
		}

		foreach(var w in Words) {
			w.transitState = TransitionState.TRANSIT_IN;
		}
		MarkBusy(FridgeFreezerInput.FridgeSink.TransitInTime);
		StartCoroutine(IssueReselection());
		mOnBoard = true;
	}
	public void PrvTransitionIn(SinkAnimation.MovementMode moveMode) {
		if (OnBoard) {
			return;
		}

		foreach (var w in Words) {
			w.moveMode = moveMode;
			w.transitState = TransitionState.TRANSIT_IN;
		}
		MarkBusy(FridgeFreezerInput.FridgeSink.TransitInTime);
		StartCoroutine(IssueReselection());
		mOnBoard = true;
	}
	/// <summary>
	/// Does nothing if the words are already off board. It also sends the message that clears the
	/// phrase spotlight.
	/// </summary>
	public void PrvTransitionOut() {
		if (!OnBoard) {
			return;
		}

		foreach(var w in Words) {
			w.transitState = TransitionState.TRANSIT_OUT;
		}
		MarkBusy(FridgeFreezerInput.FridgeSink.TransitOutTime);
		mOnBoard = false;
		new MessageClearPhraseSpotlight();
	}
	public void PrvTransitionOut(SinkAnimation.MovementMode moveMode) {
		if (!OnBoard) {
			return;
		}

		foreach (var w in Words) {
			w.moveMode = moveMode;
			w.transitState = TransitionState.TRANSIT_OUT;
		}
		MarkBusy(FridgeFreezerInput.FridgeSink.TransitOutTime);
		mOnBoard = false;
		new MessageClearPhraseSpotlight();
	}

	/// <summary>
	/// Returns the gap between the first two rows. Up to 2 rows use the two-row table and 3 or more
	/// use the three-row table. For example, 2 rows give (Rows[1].Second - Rows[1].First) *
	/// AreaHeight.
	/// </summary>
	private float RowSpacing(int nRows) {
		switch (nRows) {
		case 0:
		case 1:
		case 2: return RowTop(1, 0) - RowTop(1,1);
		default: return RowTop(2, 0) - RowTop(2,1);
		}
	}

	/// <summary>
	/// Each collider is as wide as the magnet plus the horizontal spacing and as tall as the row
	/// gap, and each word is then made tappable.
	/// </summary>
	private void SetupColliders(FridgePhraseWord[] fpw) {
		int numWords = fpw.Length;
		int numRows = Mathf.CeilToInt(((float)numWords / (float)MAX_ROW_WIDTH));
		float rowSpacing = RowSpacing(numRows);
		foreach (var w in fpw) {
			float width = w.magnetWidth + hSpacing;
			//note that the colliders are stacked vertically, because the magnets are tilted with respect to the camera, and as such overlap in distance with each other.
			float height = rowSpacing;
			w.SetupCollider(width, height);

			// This item is tappable.
			FridgeFreezerInput.MakeInteractive(w, FridgeFreezerInput.INTERACTIVE_LAYER.TAP_GESTURE);
		}
	}
	/// <summary>
	/// Every count from 1 to 9 uses StandardLayout. Zero or more than 9 words only logs an error
	/// and leaves the words unplaced.
	/// </summary>
	private void LayoutWords(FridgePhraseWord[] fpw) {
		switch (fpw.Length) {
		case 1: Layout1(fpw);
			break;
		case 2: Layout2(fpw);
			break;
		case 3: Layout3(fpw);
			break;
		case 4: Layout4(fpw);
			break;
		case 5: Layout5(fpw);
			break;
		case 6: Layout6(fpw);
			break;
		case 7: Layout7(fpw);
			break;
		case 8: Layout8(fpw);
			break;
		case 9: Layout9(fpw);
			break;
		default: Debug.LogError(string.Format("Don't know how to lay out {0} words", fpw.Length));
			break;
		}
	}
	/// <summary>
	/// Turns a top-left corner into a centre: x moves right by half the width, y is half the depth,
	/// and z moves down by half the height.
	/// </summary>
	private Vector3 CenterPos(float top, float left, FridgePhraseWord w) {
		return new Vector3(left + w.magnetWidth*0.5f,
						   w.magnetDepth*0.5f,
						   top - w.magnetHeight*0.5f);
	}

	/// <summary>
	/// Fills rows in order, 3 words each. Each word starts after the previous word's width plus
	/// hSpacing and sits vSpacing lower than the one before. For example, 5 words use Rows[1]: a
	/// row of 3, then a row of 2 placed with TwoLeftOffset and shifted one hSpacing right.
	/// </summary>
	private void StandardLayout(FridgePhraseWord[] fpw) {
		int numWords = fpw.Length;
		int numRows = Mathf.CeilToInt(((float)numWords / (float)MAX_ROW_WIDTH));
		// Three rows of three cap this at 9 words.
		Asserts.Assert(numRows < 4);
		int wordIndex = 0;
		for (int i = 0 ; i < numRows ; i++) {
			float rowTop = RowTop(numRows-1, i);
			int  numInRow = Mathf.Min(numWords - i*MAX_ROW_WIDTH, MAX_ROW_WIDTH);

			float rowLeft = RowLeft(numInRow, i);
			for (int j = 0 ; j < numInRow ; j++) {
				Vector3 center = CenterPos(rowTop, rowLeft, fpw[wordIndex]);
				fpw[wordIndex].SetInterfacePos(center, true);
				rowLeft += (fpw[wordIndex].magnetWidth + hSpacing);
				rowTop -= vSpacing;
				wordIndex++;
			}
		}
	}
	/// <summary>
	/// Gives the centre of the word at curRow and curCol. It steps curCol times by w's own width
	/// plus hSpacing and applies no vSpacing drop.
	/// </summary>
	private Vector3 ComputeCenter(int nRows, int numInRow, int curRow, int curCol, FridgePhraseWord w) {
		float top = RowTop(nRows-1, curRow);
		float left = RowLeft(numInRow, curRow);
		left += (w.magnetWidth + hSpacing) * curCol;
		return CenterPos(top, left, w);
	}

	private void Layout1(FridgePhraseWord[] fpw) {
		StandardLayout(fpw);
	}
	private void Layout2(FridgePhraseWord[] fpw) {
		StandardLayout(fpw);
	}
	private void Layout3(FridgePhraseWord[] fpw) {
		StandardLayout(fpw);
	}
	private void Layout4(FridgePhraseWord[] fpw) {
		StandardLayout(fpw);
	}
	private void Layout5(FridgePhraseWord[] fpw) {
		StandardLayout(fpw);
	}
	private void Layout6(FridgePhraseWord[] fpw) {
		StandardLayout(fpw);
	}
	private void Layout7(FridgePhraseWord[] fpw) {
		StandardLayout(fpw);
	}
	private void Layout8(FridgePhraseWord[] fpw) {
		StandardLayout(fpw);
	}
	private void Layout9(FridgePhraseWord[] fpw) {
		StandardLayout(fpw);
	}
	/// <summary>
	/// Compares OwnerWord by reference and returns the first match, or null when Words is null or
	/// nothing matches.
	/// </summary>
	public FridgePhraseWord GetAssociatedWord(PhraseWord w) {
		if (Words == null) {
			return null;
		}
		foreach (FridgePhraseWord fpw in Words) {
			if (fpw.OwnerWord == w) {
				return fpw;
			}
		}
		return null;
	}
}
///////////////////////////////////////////////////////////////////////////////////////////////////
// Operation Base
// Simplifies ops to things that just need a bool, no reporting.
public class FridgePhraseOperation : System.IComparable {
	/// <summary>
	/// Apply calls this delegate with OpParam. The subclasses below set it in their constructors to
	/// one of their own methods.
	/// </summary>
	public QueueOpDelegate Operation;
	public object OpParam;
	public QueueOpPrecedence Precedence = QueueOpPrecedence.MEDIUM;
	public FridgePhraseOperation(QueueOpDelegate op) {
		Operation = op;
		OpParam = null;
	}
	public FridgePhraseOperation(QueueOpDelegate op, object opParam) {
		Operation = op;
		OpParam = opParam;
	}
	protected FridgePhraseOperation() { }
	public virtual void Apply() {
		Operation(OpParam);
	}
	/// <summary>
	/// Orders by Precedence alone; equal precedence compares as 0.
	/// </summary>
	public int CompareTo(object obj) {
		FridgePhraseOperation compareTo = obj as FridgePhraseOperation;
		if (Precedence < compareTo.Precedence) {
			return -1;
		}
		if (Precedence > compareTo.Precedence) {
			return 1;
		}
		return 0;
	}
}
///////////////////////////////////////////////////////////////////////////////////////////////////
// Transit out
public class Fp_TransitOut : FridgePhraseOperation {
	public SinkAnimation.MovementMode MoveMode;
	public FridgePhraseLayout Layout;
	public Fp_TransitOut(SinkAnimation.MovementMode mm, FridgePhraseLayout layout) {
		MoveMode = mm;
		Layout = layout;
		Operation = TransitOut;
	}
	/// <summary>
	/// Goes through PrvTransitionOut, so it has no effect if the words are already off board when
	/// it is applied.
	/// </summary>
	public void TransitOut(object p) {
		Layout.PrvTransitionOut(MoveMode);
	}
}
///////////////////////////////////////////////////////////////////////////////////////////////////
// Transit in
public class Fp_TransitIn : FridgePhraseOperation {
	public SinkAnimation.MovementMode MoveMode;
	public FridgePhraseLayout Layout;
	public Fp_TransitIn(SinkAnimation.MovementMode mm, FridgePhraseLayout layout) {
		MoveMode = mm;
		Layout = layout;
		Operation = TransitIn;
	}
	/// <summary>
	/// Goes through PrvTransitionIn, so it has no effect if the words are already on board when it
	/// is applied.
	/// </summary>
	public void TransitIn(object p) {
		Layout.PrvTransitionIn(MoveMode);
	}
}
///////////////////////////////////////////////////////////////////////////////////////////////////
// Issue reselection, call since the word isn't available at solve time
public class Fp_RequestSelection : FridgePhraseOperation {
	public FridgePhraseWord ToSelect;
	public FridgePhraseLayout Layout;
	public Fp_RequestSelection(FridgePhraseWord w, FridgePhraseLayout layout) {
		ToSelect = w;
		Layout = layout;
		Operation = PerformSelection;
	}
	/// <summary>
	/// The target is looked up when the request is made, not when it is applied, and a null target
	/// makes this do nothing.
	/// </summary>
	public void PerformSelection(object p) {
		if (ToSelect != null) {
			ToSelect.Tap(Layout.PhraseInput);
		}
	}
}
