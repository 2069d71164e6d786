/*
 * Shows the out-of-hearts interrupt as a non-scrolling list of three items: the back-to-game
 * button, a freshly instantiated heart notice and the time blob. OnListActivated creates the
 * button once, lays the menu out again and labels the button by whether persistent hearts remain.
 * When the heart count changes while the list is active, the list can bring the button in, flip
 * its label with a bounce, return to the eligible-word list once hearts are full, or play a flare
 * on the button. MarkBusy covers each of these animations.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FreezerHeartInterruptList : FreezerScrollableList
{	
	public FreezerHeartNotice HeartNotice;
	public Transform HeartNoticeTx;
	
	public FreezerBlobItem TimeBlob;
	
	public TextMesh TimeText;
	public TextMesh OrWaitText;
	
	protected FreezerBorderedTextMagnet mBackToGameButton;
	
	private MagnetTextContents mMagnetText;
	
	public FridgeFreezerDisplayConnection DisplayConnect;
	
	/// <summary>
	/// _PersistentHeartsChanged starts the button intro only while this is false.
	/// </summary>
	private bool mBackToGameAdded = false;
		
	public float BackToGameIntroDelay = 0.75f;
	
	public float BackToGameOffsetSh = 5.0f;
	
	public Vector2[] OrWaitPositions;
	
	/// <summary>
	/// Set by LayoutMenu and cleared by every OnBackToGame, so only the first tap after a layout
	/// leaves the list.
	/// </summary>
	private bool mAwaitingResults;
	
	/// <summary>
	/// Local y of the button when a flip begins; BounceMagnet offsets from it.
	/// </summary>
	private float mFlipStartHeight;
	
	private string mNoHeartsText = "View Game";
	private string mHasHeartsText = "Back to Game";
	
	public bool BackToGameShowing {
		get {
			return mBackToGameButton != null && mBackToGameButton.gameObject.activeInHierarchy;
		}
	}
	
	public static string NAME = "HeartInterrupt";
	protected void Awake()
	{
		name = NAME;
		
		Available = false;
	}
	
	// Use this for initialization
	protected override void Start ()
	{
		base.Start();	
		Messenger.Register(typeof(MessagePersistentHeartsChanged), gameObject);
	}
	
	public bool BackToGamePulsing {
		get {
			if (mBackToGameButton)
				return mBackToGameButton.gameObject.activeInHierarchy;
			
			return false;
		}
	}
	
	protected override void Update ()
	{	                                                                         
		base.Update();
	}
	
	/// <summary>
	/// Does not call base.ClearList; it only drops the item array and resets scroll and busy state
	/// before LayoutMenu rebuilds the items.
	/// </summary>
	public override void ClearList()
	{
		mItems = null;
		
		mFirstScrollApplied = false;
		mBusyTime = 0.0f;

		PlayerScrollDistance = 0.0f;
	}
	
	/// <summary>
	/// The button is created only while TimeBlob.ItemTx is still null; later activations reuse it
	/// and only reset its scale and label.
	/// </summary>
	public override void OnListActivated()
	{
		if (TimeBlob.ItemTx == null) {
			CreateMenuItems();
		}
		

		DisplayConnect.OnFreezerActivated();

		mBackToGameAdded = false;
		LayoutMenu();
		
		if (mBackToGameButton) {
			mBackToGameButton.transform.localScale = Vector3.one;
			if (HeartManager.HasPersistentHearts) {
				ChangeText(mHasHeartsText);
			} else {
				ChangeText(mNoHeartsText);
			}
		}
		base.OnListActivated();
	}
	
	public override void OnListDeactivated()
	{
		base.OnListDeactivated();
	}
	
	protected override void SetSpringPosition (float z)
	{
		base.SetSpringPosition (z);
	}
	
	/// <summary>
	/// Empty override, so calls to it do nothing on this list.
	/// </summary>
	public override void ActivateAllChildren()
	{
	}
	
	/// <summary>
	/// Places the button just past the notice: notice z plus half of each height plus the button's
	/// spacing. Example: notice at z 0, heights 2 and 1, spacing 0.2 give z 1.7.
	/// </summary>
	protected void SetupBackToGameButton()
	{
		
		mBackToGameAdded = true;
		float z = HeartNoticeTx.localPosition.z;
		z += HeartNotice.magnetHeight * 0.5f;
		z += mBackToGameButton.magnetHeight * 0.5f;
		z += mBackToGameButton.ItemSpacing;
		
		mBackToGameButton.AttachToList(this);
		mBackToGameButton.PlaceAtZ(z);
		mBackToGameButton.CompleteItemSetup();
		AddToListItems(mBackToGameButton);
	}
	
	protected void AddBackToGameButton()
	{		
		SetupBackToGameButton();
		mBackToGameButton.MoveMode = SinkAnimation.MovementMode.VERTICAL;
		mBackToGameButton.transitState = TransitionState.TRANSIT_IN;
		MarkBusy(FridgeFreezerInput.instance.FreezerSinkParams.TransitInTime);
	}
	
	public override void OnHoldComplete (object param)
	{
		base.OnHoldComplete (param);
	}
	
	public void CreateMenuItems()
	{
		TimeBlob.GatherItemComponents();

		string text;
		if (HeartManager.HasPersistentHearts) {
			text = mHasHeartsText;
		} else {
			text = mNoHeartsText;
		}
		mBackToGameButton = FreezerBorderedTextMagnet.CreateInstance(text, MagnetMaker.Freezer.RedMagnet, MagnetMaker.SansBoldBlack);
		mBackToGameButton.OverrideSpacing = PlayAreaConstants.ShToWorld(MagnetMaker.Freezer.HintSpacingSh);
		mBackToGameButton.OnMagnetTap = OnBackToGame;
		
		mMagnetText = mBackToGameButton.MagController.textContents;
		// Starts hidden; LayoutMenu puts it at index 0 of the items.
		mBackToGameButton.gameObject.SetActive(false);
	}
	
	
	// Recharge Menu will be: BackToGameButton, HeartNotice, TimeBlob.
	public void LayoutMenu()
	{		                              
		const int numMenuItems = 3;
		
		// Any previous HeartNotice is destroyed and a new one is wired to the shared time texts
		// and blob on every layout.
		ClearList();
		
		if (HeartNotice != null) {
			Destroy(HeartNotice.gameObject);
		}
		
		HeartNotice = Instantiate(MagnetMaker.Freezer.HeartNotice) as FreezerHeartNotice;
		
		HeartNotice.DoComponentGather();
		HeartNotice.name = "HeartNotice";
		HeartNoticeTx = HeartNotice.transform;
		
		HeartNotice.TimeText = TimeText;
		HeartNotice.TimeTx = TimeText.transform;
		
		HeartNotice.OrWaitText = OrWaitText;
		HeartNotice.OrWaitTx = OrWaitText.transform;
		
		HeartNotice.TimeParent = TimeBlob.gameObject;
		HeartNotice.TimeBlob = TimeBlob;
		HeartNotice.HeartList = this;
		
		FreezerScrollItem[] items = new FreezerScrollItem[numMenuItems];
		
		items[0] = mBackToGameButton;

		items[1] = HeartNotice;                           
		items[2] = TimeBlob;
		
		mAwaitingResults = true;
		// Offset is half of ShToWorld(-BackToGameOffsetSh); with the default 5 it is ShToWorld(-5)
		// * 0.5.
		SetupList(items, null, PlayAreaConstants.ShToWorld(-(BackToGameOffsetSh)) * 0.5f);
		
		SetToZero();
		
		mFirstScrollApplied = true;
		// After SetToZero, a zero range keeps the menu fixed in place.
		SetRanges(0.0f, 0.0f);
		
		foreach(FreezerScrollItem curItem in mItems) {
			curItem.CompleteItemSetup();
		}
		
		mBackToGameAdded = true;
	}
	
	private void OnResultsReceived()
	{
		mAwaitingResults = false;
	}
	
	private void OnBackToGame(object o)
	{
		if (mAwaitingResults) {
			DoBackToGame();
		}
		
		OnResultsReceived();
	}
	
	private void DoBackToGame()
	{		
		if (FreezerInputHandler.CurOrder == null) return;

		FreezerInputHandler.OrderTo(FreezerEligibleWordList.NAME);
	}
	
	/// <summary>
	/// Ignored while inactive; the intro needs the button neither showing nor added, a higher heart
	/// count, and a notice that is not transitioning out.
	/// </summary>
	private void _PersistentHeartsChanged(MessagePersistentHeartsChanged msg)
	{
		if (!isActive) return;
			
		
		if (!BackToGameShowing && !mBackToGameAdded && msg.NewHeartCount > msg.OldHeartCount) {
			if (HeartNotice.transitState == TransitionState.TRANSIT_OUT) {
				Debug.Log("Cannot intro Back Button while transitioning out");
			} else {
				StartCoroutine(DoBackButtonIntro());
			}
		}
		
		// The label flips only on the change from zero hearts to some.
		if (msg.OldHeartCount == 0 && msg.NewHeartCount > 0)
		{
			FlipText(mHasHeartsText);
		}
		
		// Full hearts return to the game after 0.75 s; otherwise any hearts schedule a flare on
		// the button.
		if (HeartManager.FullPersistentHearts) {
			StartCoroutine(DelayedBackToGame());

		} else if (HeartManager.HasPersistentHearts) {
			StartCoroutine(DelayedFlareEnable());
		}
		
	}
	
	private IEnumerator DelayedFlareEnable()
	{
		yield return new WaitForSeconds(1.0f);
		
		// Waits a second, then frame by frame until the button is active or the list is not, and
		// flares only if the list is still active.
		while (!mBackToGameButton.gameObject.activeInHierarchy && isActive) {
			yield return new WaitForEndOfFrame();
		}
		
		if (isActive) {
			mBackToGameButton.DoFlareAcquire();
		}
	}
	
	private IEnumerator DelayedBackToGame()
	{
		yield return new WaitForSeconds(0.75f);
		DoBackToGame();
	}
	
	/// <summary>
	/// The flag is set before waiting, so messages during the delay cannot start a second intro;
	/// the busy time outlasts the delay by 0.1 s.
	/// </summary>
	private IEnumerator DoBackButtonIntro()
	{
		mBackToGameAdded = true;
		MarkBusy(BackToGameIntroDelay + 0.1f);
		yield return new WaitForSeconds(BackToGameIntroDelay);		
		AddBackToGameButton();
	}
	
	private void FlipText(string newText)
	{
		// The text flips while the button bounces over the same time, and the list stays busy 0.05
		// s longer.
		float totalFlipTime = MagnetMaker.TextMagParams.ChangeWordFlipTime;
		mMagnetText.FlipText(newText, totalFlipTime);
		
		mFlipStartHeight = mBackToGameButton.ItemTx.localPosition.y;
		iTween.ValueTo(mBackToGameButton.ItemTx.gameObject,
		iTween.Hash("from", 0, "to", 1, "time", totalFlipTime, "easetype", iTween.EaseType.linear,
		"onupdate", "BounceMagnet", "onupdatetarget", gameObject));
		
		
		MarkBusy(totalFlipTime + 0.05f);
	}
	
	
	/// <summary>
	/// Same curve as the word bounce, peaking at 55% of the button height when s is 0.5, and
	/// keeping the button's x and z.
	/// </summary>
	private void BounceMagnet(float s)
	{
		float bounceHeight = mBackToGameButton.magnetHeight * 0.55f;
		s *= 2.0f;
		if (s > 1.0f) {
			s = 2.0f - s;
		}
		float height = bounceHeight * Mathf.Sqrt(s);
		Vector3 pos = mBackToGameButton.ItemTx.localPosition;
		mBackToGameButton.ItemTx.localPosition = new Vector3(pos.x, mFlipStartHeight + height, pos.z);
	}
	
	private void ChangeText(string text)
	{
		mMagnetText.text = text;
	}
}
