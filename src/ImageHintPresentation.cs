/*
 * Presents an image-search hint as an image magnet. The result's URL is shown in full once the
 * owner word is solved, and in a hidden or stripped form before that. CreateInstance sizes and
 * places the magnet from the result image and, when the download failed, adds a Retry magnet.
 * Tapping Retry resets the stored result and image and builds a hint-applied message for the same
 * type; the presentation is then destroyed on its next deactivation or disable. On the first
 * activation of a failed image, the freezer list is scrolled to the first clue that has no result.
 */
using UnityEngine;
using System.Collections;

public class ImageHintPresentation : UrlDisplayPresentation
{
	public override HintType HType
	{
		get
		{
			return HintType.WORD_IMAGE_SEARCH;
		}
	}

	public override bool isGameplayPresentation
	{
		get{return true;}
	}

	public HintImageMagnet ImgMagnet;

	public delegate void OnActivationFunction( ImageHintPresentation img );
	public OnActivationFunction ActivationFunc;
	
	public bool Errored
	{
		get{return !string.IsNullOrEmpty( DownloadError );}
	}

	public string DownloadError;

	public override string UrlDesccription
	{
		// Full URL when there is no owner word or the word is solved. Before that, the hidden URL
		// if one was given, else the stripped form.
		get
		{
			if( OwnerWord == null || OwnerWord.IsSolved )
				return mUrlDescrip;
			if( !string.IsNullOrEmpty( mHiddenUrl ) )
				return mHiddenUrl;
			return StripUrl( mUrlDescrip );
		}
	}

	public override string DisplayUrl
	{
		get
		{
			return mUrlDescrip;
		}
	}

	protected override void Update()
	{
		base.Update();
	}

	public override bool isBusy
	{
		get
		{
			// A pending busy time wins. Otherwise the full check runs only while mRequireBusyCheck
			// is set, and CheckBusy clears it once everything is idle, so later calls return false
			// without rechecking.
			if( mBusyTime > 0f )
				return true;
			if( !mRequireBusyCheck )
				return false;
			return CheckBusy();
		}
	}

	// update the mRequireBusyCheck boolean
	// that saves us CPU time from checking endlessly
	public override bool CheckBusy( bool updateRequireCheck = true )
	{
		// Passes false so the flag is not cleared before the image magnet's sink is also checked.
		if( base.CheckBusy( false ) )
			return true;
		if( ImgMagnet != null && ImgMagnet.SinkAnim.IsBusy )
			return true;
		if( updateRequireCheck )
			mRequireBusyCheck = false;
		return false;
	}
	
	public override void OnPresentationActivated()
	{
		base.OnPresentationActivated();
		
		if( ActivationFunc != null )
			ActivationFunc( this );

		// Only on the first activation, and only for a failed download (the Retry magnet exists),
		// is the freezer steered to an unused clue.
		if( mShowCount == 0 && mRetryMagnet != null )
			StartCoroutine( OrderToUnusedClueNotice() );
		// Re-arms Retry on every activation after a tap has disarmed it.
		mRetryReady = true;
		mShowCount++;
	}

	protected IEnumerator OrderToUnusedClueNotice()
	{
		// Waits briefly before steering the freezer; if the word hint list is already current,
		// nothing happens.
		yield return new WaitForSeconds( 0.333f );
		FreezerScrollableList curList = FreezerInputHandler.curList;
		if( curList != null && curList.name == FreezerWordHintList.NAME )
			yield break;
		FreezerInputHandler.OrderTo( FreezerWordHintList.NAME );
		FreezerOrder order = FreezerInputHandler.instance.GetOrder( "GameplayOrders" );
		FreezerWordHintList list = order.GetList( FreezerWordHintList.NAME ) as FreezerWordHintList;
		int count = OwnerWord.PermittedClueCount;
		// Scrolls to the first permitted clue whose notice has no stored result, then stops. If
		// every clue has a result, no scroll happens.
		for( int i = 0; i < count; ++i )
		{
			HintType ht = OwnerWord.PermittedType( i );
			if( !OwnerWord.Hints.HasResult( ht, list.Notices[ i ].IndexOfType ) )
			{
				list.FirstScrollApplied = true;
				list.ScrollTo<FreezerHintNotice>( i );
				Debug.LogWarning( "Scrolling to " + i + " " + ht );
				break;
			}
		}
	}

	public static ImageHintPresentation CreateInstance( HintCache.ISResult result,
	                                                   string hiddenUrl,
	                                                   string downloadError = null )
	{
		GameObject goTarget = new GameObject();
		goTarget.name = result.Title;
		ImageHintPresentation target = goTarget.AddComponent<ImageHintPresentation>();
		goTarget.transform.parent = FridgeHintInput.PresentationParent;
		target.mUrlDescrip = result.DisplayUrl;
		target.mHiddenUrl = hiddenUrl;
		target.DownloadError = downloadError;
		
		TextAnchor anchor;
		Rect magRect;
		Vector2 desiredMagSz;
		// With a clue override, the magnet fills a subregion and reports the corner it is anchored
		// to. Otherwise it fills the whole region, centred.
		if( result.ParentCache.OwnerWord.HasClueOverride )
		{
			magRect = HintImageMagnet.MaximalSubregion( result.Image, out anchor );
		}
		else
		{
			magRect = HintImageMagnet.MaximalRegion( result.Image );
			anchor = TextAnchor.MiddleCenter;
		}
		desiredMagSz = new Vector2( magRect.width, magRect.height );
		HintImageMagnet imgMag = HintImageMagnet.CreateInstance( result.Image,
		                                                        target, desiredMagSz );
		target.ImgMagnet = imgMag;
		target.mElements.Add( imgMag );
		target.OwnerWord = result.ParentCache.OwnerWord;
		target.DisableElement();
		
		float magWidth = imgMag.magnetWidth;
		float magHeight = imgMag.magnetHeight;
		
		// Rect x maps to x and rect y to z. An UpperRight anchor puts the magnet's top-right
		// corner on the region's: xMax 5, yMax 3 and a 2 by 1 magnet give a centre of (4, 2.5).
		// UpperLeft mirrors this, and any other anchor centres the magnet.
		float xSet, ySet;
		if( anchor == TextAnchor.UpperRight ){
			xSet = magRect.xMax - magWidth * 0.5f;
			ySet = magRect.yMax - magHeight * 0.5f;
		}
		else if( anchor == TextAnchor.UpperLeft )
		{
			xSet = magRect.xMin + magWidth * 0.5f;
			ySet = magRect.yMax - magHeight * 0.5f;
		}
		else{
			xSet = magRect.center.x;
			ySet = magRect.center.y;
		}
		imgMag.SetInterfacePos( new Vector3( xSet,
		                                    PlayAreaConstants.instance.MagnetDepth * 0.5f,
		                                    ySet ) );
		
		
		
		imgMag.transform.localPosition = imgMag.interfacePos;
		
		// A failed download gets a Retry magnet. Failures whose message mentions "resolve host"
		// are not reported to analytics.
		if( target.Errored )
		{
			target.CreateRetryMagnet( imgMag.interfacePos, imgMag.magnetSize );
			if( !target.DownloadError.Contains( "resolve host" ) )
				AnalyticEvents.LogImageDownloadFailure( result.DisplayUrl, target.DownloadError );
		}
		// Links the result back to this presentation.
		result.Presentation = target;
		target.AttemptPromptAdd( true );
		return target;
	}

	protected bool mRetryReady = true;
	protected HintTextMagnet mRetryMagnet;
	protected bool mAwaitingRetryDestroy = false;
	protected int mShowCount = 0;
	protected string mUrlDescrip;

	private void CreateRetryMagnet( Vector3 p, Vector3 magnetSize )
	{
		PromptPresentation pp = PhraseObject.ActivePhrase.PromptClue.Presentation as PromptPresentation;
		
		// z of the image magnet's lower edge.
		float zBottomOfMag = p.z - magnetSize.z * 0.5f;
		
		FontHeights sansH = PlayAreaConstants.GetFontHeights( "Sans" );
		float fontScale = MagnetMaker.FridgeHint.BodyTextScale;

		// The retry button is centred between the image bottom and just above the prompt subject.
		// This requires a PromptPresentation, or pp is null here.
		float zBott = pp.AbovePromptSubject - sansH.SpaceBelowBaseline( fontScale );

		float xPos = (pp.Prompt.BoxRight + pp.Prompt.BoxLeft) * 0.5f;
		float yPos = p.y;
		// Retry is centred horizontally on the prompt box and placed halfway between the image
		// bottom and the line just above the prompt subject.
		float zPos = (zBottomOfMag + zBott) * 0.5f;

		// Widens the standard phrase magnet by 15% and scales the label to match; depth is
		// unchanged.
		float scaleAmt = 1.15f;
		Vector3 magnetSz = MagnetMaker.FridgePhrase.Colors[0].magnetSize;
		magnetSz = new Vector3( magnetSz.x * scaleAmt, magnetSz.y, magnetSz.z );
		mRetryMagnet = HintTextMagnet.CreateInstance( "Retry", magnetSz,
            MagnetMaker.FridgeHint.Colors.Length, this,
            MagnetMaker.FridgeHint.BodyTextScale * scaleAmt, MagnetMaker.SansBlack,
            false );
		mRetryMagnet.TapFunc = OnRetryTap;

		mRetryMagnet.SetInterfacePos( new Vector3( xPos, yPos, zPos ) );
		mRetryMagnet.transform.localPosition = mRetryMagnet.interfacePos;
		// Starts hidden and is listed in mElements alongside the image magnet.
		mRetryMagnet.gameObject.SetActive( false );

		mElements.Add( mRetryMagnet );
	}

	public void OnRetryTap( object userP )
	{
		// Acts only once per activation: mRetryReady is cleared after any tap and set again in
		// OnPresentationActivated.
		if( mRetryReady )
		{
			if( OwnerWord == null )
			{
				Debug.LogError( "Cannot purchase hint with null owner word" );
				return;
			}
		
			Debug.Log( string.Format( "Purchasing hint of type {0} for word \"{1}\"",
		                       HType, OwnerWord.Text ) );
			AudioMixer.Play( "CluePurchase" );

			HintResult result = OwnerWord.Hints.AssociatedHintResult( this );
			Asserts.Assert( result.HType == HintType.WORD_IMAGE_SEARCH );
			FridgeHintInput.HintListener.RequestClear();
			// Resets the result to uninitialized, unlinks this presentation and drops the image.
			// The canned result is then returned, and a hint-applied message is built for the same
			// type and index.
			result.Result = HintResult.ResultValue.UNINITIALIZED;
			result.Presentation = null;
			HintCache.ISResult isResult = result as HintCache.ISResult;
			Asserts.Assert( isResult != null );
			isResult.Image = null;
			GameStateManager.GameFlow.CurFlow.UnuseCannedResult( result.HType, OwnerWord );
			new MessageHintApplied( OwnerWord, result.HType, true, result.IndexOfType, false );
			// Marks this presentation for destruction on its next deactivation or disable.
			mAwaitingRetryDestroy = true;
		}
		mRetryReady = false;
	}

	public override void OnPresentationDeactivated()
	{
		base.OnPresentationDeactivated();
		
		if( mAwaitingRetryDestroy && mRetryMagnet != null )
		{	
			StartCoroutine( DelayedDestroyPresentation() );
		}

	}

	void OnDisable()
	{
		// Destroys at once rather than through the delayed coroutine, which does not keep running
		// once the object is inactive.
		if( mAwaitingRetryDestroy && mRetryMagnet != null )
		{
			DestroyPresentation();
		}

	}

	private IEnumerator DelayedDestroyPresentation()
	{
		// Waits one second after deactivation before destroying.
		yield return new WaitForSeconds( 1f );
		DestroyPresentation();
	}

	private void DestroyPresentation()
	{
		DestroyElement();
	}

	/// <summary>
	/// Fits the OnActivationFunction signature. Adds clue power equal to the cost on the
	/// image-search prefab's notice, when both exist, then clears p's ActivationFunc so later
	/// activations do not add it again.
	/// </summary>
	public void AddCluePowerCost( ImageHintPresentation p )
	{
		Transform t = MagnetMaker.HintPrefab( HintType.WORD_IMAGE_SEARCH );
		if( t != null )
		{
			FreezerHintNotice hn = t.GetComponent<FreezerHintNotice>();
			if( hn != null )
				HeartManager.Clues.AddPower( hn.Cost );
		}
		p.ActivationFunc = null;
	}
}
