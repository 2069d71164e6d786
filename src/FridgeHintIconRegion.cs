/*
 * Manages the hint icon area: two FridgeHintIcon instances used in turns, a mini prompt, a loading
 * pipe with text, and a laugh effect. The icons are created and positioned once heart positions
 * are calculated. ApplyHint and the ApplyTransition methods send the current icon out and bring
 * the other one in with the new hint type. Update polls FridgeHintInput.HintListener each frame to
 * show, switch or clear the mini prompt and to show or hide the loading pipe. Prompt and loading
 * setup are triggered by the messages registered in Start.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class FridgeHintIconRegion : MonoBehaviour, HeartPositionListener
{
	protected Vector3 mIconPosition;
	protected Vector3 mDetectivePosition;
	protected Vector3 mInstructionPromptPosition;
	
	public MiniPrompt Prompt;
	public bool EnableCategories = false;
	bool mPromptEnabled = true;
	
	public bool EnableMiniPrompt = true;
	public BubblePipe Loading;
	public bool IsLoadingSetup = false;
	public bool LoadingIconEnabled = true;
	public bool UseLoadingText = true;
	protected HintTextUnit LoadingText;
	
	public BlackHatLaugh Laugh;
	public bool UseBlackHatLaugh = true;
	public Texture2D BlackHatTexture;
	
	
	protected HintType mDisplayedType = HintType.NONE;
	protected PhraseWord mDisplayedWord;
	
	public float IconHeartSpacingOffsetSh = 10;
	
	public Vector3 IconPosition { get { return mIconPosition; } }
	public Vector3 DetectivePosition { get { return mDetectivePosition; } }
	public Vector3 InstructionPromptPosition { get { return mInstructionPromptPosition; } }
	/// <summary>
	/// These are the edges of the icon footprint in x and z. They use the shared icon size, which
	/// is zero until the first FridgeHintIcon is created.
	/// </summary>
	public float IconLeft { get { return mIconPosition.x - FridgeHintIcon.IconSize.x * 0.5f; } }
	public float IconRight { get { return mIconPosition.x + FridgeHintIcon.IconSize.x * 0.5f; } }
	public float IconTop { get { return mIconPosition.z + FridgeHintIcon.IconSize.z * 0.5f; } }
	public float IconBottom { get { return mIconPosition.z - FridgeHintIcon.IconSize.z * 0.5f; } }

	/// <summary>
	/// Both the runtime flag and the inspector flag must be true; the setter changes only the
	/// runtime flag.
	/// </summary>
	public bool MiniPromptEnabled { get { return mPromptEnabled && EnableMiniPrompt; } set { mPromptEnabled = value; } }
	public bool MiniPromptShowing { get { return Prompt != null && Prompt.IsShowing; } }
	public bool MiniPromptVisible { get { if ( Prompt == null || Prompt.BackgroundTx == null ) { return false; } return Prompt.BackgroundTx.renderer.isVisible; } }
	public bool LoadingShowing { get { return Loading != null && Loading.IsShowing; } }
	
	public HintType CurHintType { get { return mDisplayedType; } }
	public PhraseWord CurHintWord { get { return mDisplayedWord; } }
	
	/// <summary>
	/// The two icons are used alternately, so one can transition out while the other transitions
	/// in. mCurIcon is always 0 or 1, and XOR with 1 picks the other slot.
	/// </summary>
	FridgeHintIcon[] mIcons = new FridgeHintIcon[2];
	
	int mCurIcon;
	private void RotateIcons()
	{
		mCurIcon ^= 1;
	}

	public FridgeHintIcon CurIcon
	{
		get { return mIcons[mCurIcon]; }
	}
	public FridgeHintIcon NextIcon
	{
		get { return mIcons[mCurIcon ^ 1]; }
	}
	/// <summary>
	/// Returns null while the current icon's game object is inactive, as it is right after
	/// OnHeartPositionsCalculated deactivates both icons.
	/// </summary>
	public FridgeHintIcon ActiveIcon
	{
		get { if (mIcons[mCurIcon].gameObject.activeInHierarchy) { return mIcons[mCurIcon]; } return null; }
	}
	public FridgeHintIcon NextActiveIcon
	{
		get { if (mIcons[mCurIcon ^ 1].gameObject.activeInHierarchy) { return mIcons[mCurIcon ^ 1]; } return null; }
	}
	public void DeactivateAllIcons()
	{
		for ( int i = 0; i < mIcons.Length; ++i )
		{
			GameObjectUtils.SetActiveRecursively( mIcons[i].gameObject, false );
		}
	}
	public void ActivateAllIcons()
	{
		for ( int i = 0; i < mIcons.Length; ++i )
		{
			GameObjectUtils.SetActiveRecursively( mIcons[i].gameObject, true );
		}
	}
	
	public void HideLoading()
	{
		if ( Loading != null )
		{
			Loading.Hide();
		}
	}
	
	void Start()
	{
		Messenger.Register( typeof( MessageHintApplied), gameObject );
		Messenger.Register( typeof( MessagePhraseWordsReady), gameObject );
		Messenger.Register( typeof( MessagePreparePhraseWords), gameObject );
		Messenger.Register( typeof( MessagePromptCreated), gameObject );
		
		HeartManager.AddPositionListener(this);
	}
	
	void Update()
	{
		// Nothing runs until the prompt has been set up.
		if ( !Prompt.IsSetup ) { return; }
		FridgeHintListener fhl = FridgeHintInput.HintListener;
		bool isShowing = MiniPromptShowing;
		// While the prompt is not busy, a hidden prompt is shown when a hint is showing or
		// awaited, the listener allows it, a hint type is active, and either no prompt is showing
		// or categories are enabled. A showing prompt is cleared when those conditions fail;
		// otherwise it switches between the prompt and category views to follow the listener's
		// ShowingPrompt.
		if ( !Prompt.isBusy )
		{
			if ( MiniPromptEnabled && !isShowing )
			{
				if ( ( fhl.ShowingHint || fhl.IsWaiting ) && !fhl.DoNotShowMiniPrompt )
				{
					if ( fhl.ActiveHintType != HintType.NONE && ( !fhl.ShowingPrompt || EnableCategories ) )
					{
						ShowMiniPrompt();
					}
				}
			}
			else if ( isShowing )
			{
				if ( ( !fhl.ShowingHint && !fhl.IsWaiting ) || fhl.DoNotShowMiniPrompt || !MiniPromptEnabled )
				{
					ClearMiniPrompt();
				}
				else 
				{
					if ( Prompt.IsPrompt && fhl.ShowingPrompt )
					{
						if ( EnableCategories )
						{
							Prompt.Show = MiniPrompt.ShowType.CATEGORY;
						}
						else
						{
							ClearMiniPrompt();
						}
					}
					else if ( Prompt.IsCategory && !fhl.ShowingPrompt )
					{
						Prompt.Show = MiniPrompt.ShowType.PROMPT;
					}
				}
			}
		}
		
		// The loading pipe is shown after its delay while the listener waits for a hint and is not
		// suspended, and hidden otherwise.
		if ( IsLoadingSetup )
		{
			if ( fhl.IsWaiting && !FridgeHintInput.HintListener.Suspend )
			{
				if ( Loading.HiddenOrDepart )
				{
					StartCoroutine( ShowLoading() ); 
				}
			}
			else
			{
				if ( Loading.ShowOrArrive )
				{
					Loading.Hide();
				}
			}
		}
	}
	
	/// <summary>
	/// The pipe is activated only if its state is still ARRIVING after ShowDelay, so any state
	/// change during the wait cancels the show.
	/// </summary>
	protected IEnumerator ShowLoading()
	{
		Loading.ViewState = MenuComponent.ViewState.ARRIVING;
		yield return new WaitForSeconds( Loading.ShowDelay ); 
		if ( Loading.ViewState == MenuComponent.ViewState.ARRIVING ) 
		{
			// A pipe still up from a hide cut short is switched off first, so its OnEnable grows it again.
			if ( Loading.IsShowing ) Loading.gameObject.SetActive( false );
			GameObjectUtils.SetActiveRecursively( Loading.gameObject, true );
		}
	}
	
	public void ApplyHint( PhraseWord w, HintType hType, SinkAnimation.MovementMode outDir, SinkAnimation.MovementMode inDir )
	{
		// Reapplying the displayed type does nothing, so no transition plays.
		if ( mDisplayedType == hType ) { return; }
		ReplaceIcon( w, hType, outDir, inDir );		
	}

	/// <summary>
	/// If an icon is active, it starts its exit and the incoming icon enters with no delay. With
	/// nothing to exit, the incoming icon waits for the entrance delay instead. The slots are
	/// rotated before the coroutine starts, so CurIcon is the incoming icon.
	/// </summary>
	protected void ReplaceIcon( PhraseWord w, HintType hType, SinkAnimation.MovementMode outDir, SinkAnimation.MovementMode inDir )
	{
		mDisplayedType = hType;
		mDisplayedWord = w;
		
		FridgeHintIcon activeIcon = ActiveIcon;
		float delay = PlayAreaConstants.FreezerProps.TransitionEntranceDelay;
		if ( activeIcon != null )
		{
			activeIcon.MoveMode = outDir;
			activeIcon.transitState = TransitionState.TRANSIT_OUT;
			delay = 0;
		}
		RotateIcons();
		StartCoroutine( DoTransitionIn( CurIcon, delay, inDir ) );
	}
	
	/// <summary>
	/// The type is read from mDisplayedType after the wait, so a later ReplaceIcon during the delay
	/// changes what this icon shows.
	/// </summary>
	IEnumerator DoTransitionIn( FridgeHintIcon icon, float delay, SinkAnimation.MovementMode inDir )
	{
		if (delay > 0 ) { yield return new WaitForSeconds(delay); }
		
		icon.HType = mDisplayedType;
		icon.MoveMode = inDir;
		icon.transitState = TransitionState.TRANSIT_IN;
	}
	
	public void ApplyTransitionOut( SinkAnimation.MovementMode outDir )
	{
		FridgeHintIcon icon = ActiveIcon;
		if ( icon == null ) { return; }
		icon.MoveMode = outDir;
		icon.transitState = TransitionState.TRANSIT_OUT;
		
		StopBlackHatLaugh();
	}
	/// <summary>
	/// Rotates first, so the icon brought in is the one not currently displayed. Unlike
	/// ReplaceIcon, this starts no exit for the previous icon.
	/// </summary>
	public void ApplyTransitionIn( PhraseWord w, HintType hType, SinkAnimation.MovementMode inDir )
	{
		RotateIcons();
		
		FridgeHintIcon icon = CurIcon;
		
		mDisplayedType = hType;
		mDisplayedWord = w;
		icon.HType = mDisplayedType;
		icon.MoveMode = inDir;
		icon.transitState = TransitionState.TRANSIT_IN;
	}
	/// <summary>
	/// Works like the other overload, but shows the given texture in place of the type's standard
	/// one.
	/// </summary>
	public void ApplyTransitionIn( PhraseWord w, HintType hType, Texture2D overrideIconTex, SinkAnimation.MovementMode inDir )
	{
		RotateIcons();
		
		FridgeHintIcon icon = CurIcon;
		
		mDisplayedType = hType;
		mDisplayedWord = w;
		
		icon.SetOverrideTexture(hType, overrideIconTex);
		
		icon.MoveMode = inDir;
		icon.transitState = TransitionState.TRANSIT_IN;
	}
	
	public void ActivateBlackHatLaugh()
	{
		if ( UseBlackHatLaugh && Laugh ) 
		{
			FridgeHintIcon icon = CurIcon;
			// The laugh's wait delay is set to the incoming icon's transit-in time.
			Laugh.WaitDelay = icon.SinkAnim.SinkParams.TransitInTime;
			Laugh.ActivateLaugh( icon.interfacePos, icon.IconPlaneBase );
		}
		else
		{
			Debug.LogWarning("Black Hat laugh disabled");
		}
	}
	public void StopBlackHatLaugh()
	{
		if ( Laugh && Laugh.Go )
		{
			Laugh.StopLaughing();
			Laugh.Go.SetActive(false);
		}
	}
	void _PhraseWordsReady(MessagePhraseWordsReady msg)
	{
		// Prompt setup is skipped when OnHeartPositionsCalculated has not yet created the icons.
		if ( mIcons[0] == null ) { return; }
		
		SetupMiniPrompt();
	}
	
	void _PreparePhraseWords(MessagePreparePhraseWords msg)
	{
		SetupMiniPrompt();
	}
	void _PromptCreated(MessagePromptCreated msg)
	{
		SetupLoadingIcon( MagnetMaker.FridgePhrase.PhraseInput.Layout );
	}
	
	/// <summary>
	/// HeartManager calls this as a position listener, registered in Start. IconSize is read after
	/// the two CreateIcon calls, which fill it. Both icons share one position: the left edge at the
	/// fridge's near left, the top edge the converted spacing below the heart bottom line, and y at
	/// half the icon height. For example, size (2, 1, 2), left 0, top 10 and spacing 1 give (1,
	/// 0.5, 8).
	/// </summary>
	public IEnumerator OnHeartPositionsCalculated( )
	{
		mIcons[0] = FridgeHintIcon.CreateIcon(HintType.NONE);
		mIcons[1] = FridgeHintIcon.CreateIcon(HintType.NONE);
		
		foreach ( FridgeHintIcon icon in mIcons )
		{
			icon.transform.parent = transform;
		}
		
		Vector3 iconSz = FridgeHintIcon.IconSize;
		
		float top = HeartManager.instance.HeartBottomLine;
		float left = PlayAreaConstants.FridgeProps.FridgeNearLeft;
		
		float spacing = PlayAreaConstants.ShToWorld( IconHeartSpacingOffsetSh );
		mIconPosition = new Vector3(left + iconSz.x * 0.5f, iconSz.y * 0.5f, top - iconSz.z * 0.5f - spacing );
		mIcons[0].SetInterfacePos( mIconPosition );
		mIcons[0].transform.localPosition = mIconPosition;
		mIcons[1].SetInterfacePos( mIconPosition );
		mIcons[1].transform.localPosition = mIconPosition;
		
		DeactivateAllIcons();
		yield break;
	}
	
	private void SetupMiniPrompt()
	{
		//  We'll put the prompt's right side at the border, where the hint word is.
		float rt = HeartManager.instance.Right - PlayAreaConstants.ShToWorld( MagnetMaker.FridgeHint.MiniPromptBorderSh );
		Prompt.SetupPrompt(rt);
	}
	
	private void ShowMiniPrompt()
	{
		Prompt.OnPresentationActivated();
		Prompt.transitState = TransitionState.TRANSIT_IN;
		
		FridgeHintListener l = FridgeHintInput.HintListener;
		// Uses the category view when the listener shows a prompt, and the prompt view otherwise
		// or when there is no listener.
		if ( l != null && l.ShowingPrompt )
		{
			Prompt.Show = MiniPrompt.ShowType.CATEGORY;
		}
		else
		{
			Prompt.Show = MiniPrompt.ShowType.PROMPT;
		}
	}
	
	private void ClearMiniPrompt()
	{
		Prompt.transitState = TransitionState.TRANSIT_OUT;
	}
	
	private void SetupLoadingIcon( FridgePhraseLayout layout )
	{
		// Runs only once and only when a loading pipe is assigned. A missing heart setup is
		// logged, but setup still continues.
		if ( IsLoadingSetup ) { return; }
		if ( Loading == null ) { return; }
		
		if ( !HeartManager.instance.isSetup )
		{
			Debug.LogError("SetupLoadingIcon called before HeartPositions setup");
		}
		
		
		float ht = HeartManager.instance.HeartBottomLine;
		float lt = layout.LayoutTop;
		// The pipe sits 65% of the way from the layout top to the heart bottom line, so 0 and 10
		// give 6.5. Horizontally it is centred on the fridge.
		float top = Mathf.Lerp( lt, ht, 0.65f );
		float depth = PlayAreaConstants.instance.MagnetDepth * 0.5f * Loading.NormalScale;
		float left = ( PlayAreaConstants.FridgeSize.Left + PlayAreaConstants.FridgeSize.Right ) * 0.5f;
		Transform loadTx = Loading.transform;
		loadTx.localPosition = new Vector3(left, depth, top);
		
		Loading.interfacePos = loadTx.localPosition;
		
		SetupLoadingText();
		
		IsLoadingSetup = true;
	}
	
	void SetupLoadingText()
	{
		if ( !UseLoadingText ) { return; }
		
		if ( LoadingText != null ) { return; }
		
		FontHeights fh = PlayAreaConstants.GetFontHeights( "Sans" );
		float scale = MagnetMaker.FridgeHint.BodyTextScale;
		
		DisplayableWord[] words = AnalyzeHintText.GeneratePresentationWords("Investigating.....");
		
		// The text's top is placed below the pipe by half its height at the larger of its puff and
		// normal scales, keeping the text clear of the pipe at either size.
		float z = Loading.transform.position.z;
		z -= Loading.magnetHeight * 0.5f * Mathf.Max( Loading.PuffScale, Loading.NormalScale );
		
		LoadingText = new HintTextUnit( MagnetMaker.SansBlack, scale, 0, fh ); 
		LoadingText.PackLine( words, 100, transform, 0, string.Empty, new StringBuilder(), false );
		LoadingText.PlaceLineFromTop( words, scale, 0, z );			
		
		// center the text on the loading icon
		Transform tTx = LoadingText.Text.transform;
		float width = LoadingText.Width;
		Vector3 pos = tTx.position;
		pos.x = Loading.transform.position.x - ( width * 0.5f );
		tTx.position = pos;
		
		// The text starts inactive and is handed to the pipe through Loading.Text.
		tTx.gameObject.SetActive(false);
		Loading.Text = LoadingText;
		
	}
		
}
