/*
 * Lays out the main menu as a scrollable list of three tappable magnets: play or back to game,
 * puzzle select and credits. On activation the buttons are created once and laid out each time,
 * and the first button's label is chosen by whether a puzzle is running. A delayed coroutine then
 * triggers that button's flare. A tap on the first button acts only while mAwaitingResults is set:
 * LayoutMenu sets it and the tap clears it, so one tap acts per layout. While a puzzle runs, that
 * tap orders the input handler to the word hint list.
 */
using UnityEngine;

using System.Collections;

// Main Menu screen
// Player can resume game or select other puzzles.
public class FreezerMainMenuList : FreezerScrollableList
{
    public static string NAME = "MainMenu";
    protected FreezerBorderedTextMagnet[] mButtons;
    protected FreezerBorderedTextMagnet mBackToGameButton;

    public FridgeFreezerDisplayConnection DisplayConnect;

    public string BackToGameText = "Back to Game";
    public string PlayGameText = "Play Game";

    protected void Awake()
    {
        name = NAME;
        Available = false;
    }

    protected override void Start()
    {
		base.Start();
    }
		
	protected override void Update()
	{
		base.Update();
	}
	
	public override void ClearList()
	{
		// Does not call base.ClearList; it only drops the item array and scroll state, and
		// mButtons stays intact for reuse by the next LayoutMenu.
		mItems = null;
		mFirstScrollApplied = false;
		mBusyTime = 0f;
		PlayerScrollDistance = 0f;
	}
	
	// Some lists need to be customized when they become active
	// For example, the Hint List uses the available words to configure itself
	public override void OnListActivated()
    {
        // Buttons are made once and reused on later activations.
        if (mButtons == null || mBackToGameButton == null)
        {
            CreateMenuItems();
        }
        DisplayConnect.OnFreezerActivated();
        

        // Relaid out on every activation, so the first label follows PuzzleRunning.
        LayoutMenu();

        // Make sure item is visible.
        if (mBackToGameButton)
        {
            mBackToGameButton.transform.localScale = Vector3.one;

            //fix vanishing flares
            StartCoroutine(DelayedFlareEnable());
        }

        base.OnListActivated();
    }

	// Clean up when this list is switched to
	public override void OnListDeactivated()
	{
		base.OnListDeactivated();
	}
	
	protected override void SetSpringPosition (float z)
	{
		base.SetSpringPosition (z);
	}
	
	// Player held an item for a sufficient time.
	public override void OnHoldComplete(System.Object param)
	{
		base.OnHoldComplete(param);
	}
	

    /// <summary>
    /// Left empty, so activating all children does nothing for this list.
    /// </summary>
    public override void ActivateAllChildren()
    {
    }

    public void CreateMenuItems()
    {
        // Index 0 is play or back, 1 is puzzle select and 2 is credits; LayoutMenu relies on
        // exactly this order and count.
        mButtons = FreezerBorderedTextMagnet.CreateInstances(
                      new string[] { PlayGameText, "Puzzle Select", "Credits", },
                      MagnetMaker.Freezer.RedMagnet, MagnetMaker.SansBoldBlack, null);

        mBackToGameButton = mButtons[0];

        mButtons[0].OnMagnetTap = OnBackToGame;
        mButtons[1].OnMagnetTap = OnPuzzleSelect;
        mButtons[2].OnMagnetTap = OnCreditsSelect;

        for (int k = 0; k < mButtons.Length; ++k)
        {
            // Spacing grows by half, e.g. an ItemSpacing of 2 becomes 3; each button starts
            // hidden.
            mButtons[k].OverrideSpacing = mButtons[k].ItemSpacing * 1.5f;
            mButtons[k].gameObject.SetActive(false);
        }
    }

    public void LayoutMenu()
    {
        // items gets mButtons.Length slots, but only the first three are filled, which matches the
        // three buttons CreateMenuItems makes.
        int k = mButtons.Length;

        ClearList();

        FreezerScrollItem[] items = new FreezerScrollItem[k];
        items[0] = mButtons[0];
        items[1] = mButtons[1];
        items[2] = mButtons[2];

        bool deleteBackToGameButtonAfter = false;

        // With no MagController, the button is briefly activated so its label can be set, then
        // deactivated again.
        if (mBackToGameButton.MagController == null)
        {
            deleteBackToGameButtonAfter = true;
            GameObjectUtils.SetActiveRecursively(mBackToGameButton.gameObject, true);
        }

        if (PuzzleRunning)
            mBackToGameButton.text = BackToGameText;
        else
            mBackToGameButton.text = PlayGameText;

        if (deleteBackToGameButtonAfter)
        {
            mBackToGameButton.gameObject.SetActive(false);
        }

        // Arms OnBackToGame for a single tap.
        mAwaitingResults = true;

        SetupList(items, null, 0f);
        SetToZero();

        // Do not perform first scroll
        mFirstScrollApplied = true;
        
        SetRanges(0f, 0f);

        // Items finish their setup only after SetupList has stored them in mItems.
        foreach (FreezerScrollItem magnet in mItems)
            magnet.CompleteItemSetup();

    }

    bool mAwaitingResults = false;

    private void OnResultsReceived()
    {
        mAwaitingResults = false;
    }

    /// <summary>
    /// Any further tap before the next LayoutMenu is ignored, because OnResultsReceived clears the
    /// flag.
    /// </summary>
    private void OnBackToGame(object o)
    {
        if (!mAwaitingResults)
            return;

        if (PuzzleRunning)
            DoBackToGame();
        else
            DoPlayGame();

        OnResultsReceived();
    }

    public bool PuzzleRunning
    {
        get { return GameStateManager.GameFlow.PuzzleRunning; }
    }

    private void DoBackToGame()
    {

        // With no current order there is nothing to switch within, so the tap does nothing.
        if (FreezerInputHandler.CurOrder == null)
            return;

        FreezerInputHandler.OrderTo(FreezerWordHintList.NAME);
        return;
    }

    private void DoPlayGame()
    {


    }

    private void OnPuzzleSelect(object o)
    {
    }

    private void OnCreditsSelect(object o)
    {


    }

    /// <summary>
    /// Waits half a second, then polls each frame until the button is active in the hierarchy, and
    /// gives up if the list is deactivated meanwhile.
    /// </summary>
    IEnumerator DelayedFlareEnable()
    {
        yield return new WaitForSeconds(0.5f);

        while (!mBackToGameButton.gameObject.activeInHierarchy && isActive)
            yield return new WaitForEndOfFrame();

        if (isActive)
            mBackToGameButton.DoFlareAcquire();
    }
}
