/*
 * Drives the store's "Buy" magnet. It lays out, from right to left, the price, a coin, the word
 * "Buy", and one star per level of the next upgrade for the selected item. Setup must run first,
 * because it creates the stars, coin and price text that PrepareMagnet positions. Update prepares
 * the magnet once after each enable, and sends the store to BACK_ALONE when hearts can no longer
 * be bought. A purchase message flips the magnet to show "Purchased!" and later flips it back with
 * fresh content; an icon-selected message flips it to the newly chosen item.
 */
using UnityEngine;
using System.Collections;

public class FreezerStorePurchaseMagnet : MonoBehaviour, Sinkable
{
    #region Other Components
    public Transform[] UpgradeStars;
    public FreezerBorderedTextMagnet Magnet;
    #endregion
    
    protected Transform MagnetTx;
    protected Transform PriceTx;
    protected TextMesh Price;
    protected TextMesh MagnetText;
    protected Transform CoinTx;
    /// <summary>
    /// Local y at the start of a toss, used as the base height by TossMagnet.
    /// </summary>
    private float mBounceStartHeight;
    
    #region ActivatableInterface
    /// <summary>
    /// Sinkable visibility and the sink target are taken from the bordered magnet.
    /// </summary>
    public bool isVisible { get { return Magnet.isVisible; } }
    public Transform sinkTarget { get { return Magnet.sinkTarget; } }
    #endregion

    #region Life Cycle
    void Start()
    {
        Messenger.Register( typeof(MessageStorePurchase), this.gameObject );
    }

    /// <summary>
    /// Item last prepared. While it is null, Update prepares the magnet for the selected item;
    /// OnDisable clears it.
    /// </summary>
    private EquipmentType mPreparedEquip;

    void Update()
    {
        if ( mPreparedEquip == null && StoreManager.SelectedItem != null )
        {
            var selected = StoreManager.SelectedItem;
            PrepareMagnet( selected.UpgradeLevel+1, selected.PurchaseCost, selected.IsAffordable );
            mPreparedEquip = selected;
        }

        // Selecting a heart purchase while the persistent hearts are full moves the store to
        // BACK_ALONE, but only once the current list is no longer busy.
        if (StoreManager.SelectedItem != null
            && StoreManager.SelectedItem.Power == PowerType.HEART_PURCHASE
            && HeartManager.FullPersistentHearts
            && !StoreManager.Freezer.CurList.isBusy )
        {
            StoreManager.Screen = StoreScreen.BACK_ALONE;
        }
    }

    public void OnTransitionInBegin( SinkAnimation sink )
    {
        var selected = StoreManager.SelectedItem;
        if ( selected == null )
            return;
        // The star count shown is the selected item's upgrade level plus one.
        PrepareMagnet( selected.UpgradeLevel + 1, selected.PurchaseCost, selected.IsAffordable );
        mPreparedEquip = selected;
    }

    public void OnTransitionInComplete( SinkAnimation sink )
    {

    }

    public void OnTransitionOutBegin( SinkAnimation sink )
    {

    }

    public void OnTransitionOutComplete( SinkAnimation sink )
    {

    }

    public string InSoundName 
    { 
        get{
            return FridgeFreezerInput.FridgeSinkSound.InSoundName;
        }
    }

    public string OutSoundName 
    { 
        get{
            return FridgeFreezerInput.FridgeSinkSound.OutSoundName;
        }
    }

    public float InSoundLeadTime { get{return AudioMixer.TileSounds.TileSoundTime;} }
    public float OutSoundLeadTime { get{return AudioMixer.TileSounds.SecondaryClipLength;} }

    #endregion

    #region Setup and Behavior
    // Setup / teardown
    public void Setup( Transform upgradeStarPrefab )
    {
        Magnet = this.GetComponent<FreezerBorderedTextMagnet>();
        MagnetTx = this.transform;
        
        // Makes one star per possible upgrade level; all of them start hidden.
        int nLevels = StoreManager.instance.MAX_UPGRADE_LEVEL;
        UpgradeStars = new Transform[nLevels];
        float scale = StoreManager.Preso.StarSize;
        for ( int i = 0; i < nLevels; i++ )
        {
            UpgradeStars[i] = Object.Instantiate( upgradeStarPrefab ) as Transform;
		    ( UpgradeStars[i] ).localScale = new Vector3(scale, scale, scale);
            UpgradeStars[i].gameObject.SetActive( false );
		    UpgradeStars[i].parent = this.transform;
        }
        
        CoinTx = Object.Instantiate( BankManager.instance.CoinPrefabTx ) as Transform;
	    CoinTx.localScale = new Vector3(scale, scale, scale);
	    CoinTx.parent = this.transform;

        PriceTx = Object.Instantiate( MagnetMaker.SansBlack ) as Transform;
        Price = PriceTx.GetComponent<TextMesh>();
	    PriceTx.name = "Price";
	    PriceTx.parent = this.transform;
        float textScale = MagnetMaker.Freezer.MagnetTextScale;
        PriceTx.localScale = new Vector3( textScale, textScale, textScale );
        
        MagnetText = Magnet.MagController.textContents.Text;
    }

    // Figure out visuals
    public void PrepareMagnet( int upgradeLvl, int cost, bool affordable )
    {
        GameObjectUtils.SetActiveRecursively( this.gameObject, true );
        // Layout starts at the magnet's right edge. Each PositionText call returns the left edge
        // of what it placed, which becomes the next right edge.
        float right = Magnet.Magnet.magnetWidth * 0.5f;
        ColoredMagnet cm = Magnet.Magnet as ColoredMagnet;
        
        // Price
        Price.text = string.Format( "{0:n0}", cost );
        Price.gameObject.SetActive( true );
        float offSmall = MagnetTextContents.GetBorder( cm );
        // Fixed anchor for the coin, a third of a border in from the right edge, independent of
        // the price width.
        float far = right - offSmall*BorderFactor;
        right = this.PositionText( Price, cm, right, offSmall );

        offSmall *= 0.5f;
        right -= offSmall;
        
		CoinTx.gameObject.SetActive(true);
        float scale = StoreManager.Preso.StarSize;
        // Star and coin art scale within 1 to 2, so a StarSize of 1.5 gives a shift of 0.25.
        float shrink = (scale-1.0f)*0.5f;          // Graphics are in range [1.0f,2.0f]
        FontHeights fontHeights = PlayAreaConstants.GetFontHeights("Sans");
        float offScale = BankDisplay.CoinOffset(fontHeights, PriceTx.localScale.x, Price.text.Length);
        CoinTx.localPosition = new Vector3(far + offScale, PriceTx.localPosition.y, shrink);
        // Moves the cursor left past the coin's width plus one and a half half-borders.
        right -= ( scale + offSmall*1.5f );
                
        // "Buy"
        MagnetText.text = ( "Buy" );
        right = this.PositionText( MagnetText, cm, right, offSmall );

        // Stars
        right = this.SetupStars( upgradeLvl, right );
    }

    public float SetupStars( int nStars, float right )
    {
        // Hides the stars above the requested count.
        for ( int i = nStars; i < StoreManager.instance.MAX_UPGRADE_LEVEL; i++ )
        {
			UpgradeStars[i].gameObject.SetActive( false );
        }
        float scale = StoreManager.Preso.StarSize;
        float gap = StoreManager.Preso.StarSpacing;
        right += gap;
        float offSmall = (scale-1.0f)*0.5f;          // Graphics are in range [1.0f,2.0f]
        // Each star sits 0.01 closer than the next one, so overlapping stars layer in a fixed
        // order.
        float z = PlayAreaConstants.MagnetTextDepth + nStars*0.01f;
        for ( int i = 0; i < nStars; i++ )
        {
			UpgradeStars[i].gameObject.SetActive( true );
            UpgradeStars[i].localPosition = new Vector3( right - scale*0.5f, z, offSmall );
            z -= 0.01f;
            right -= gap;
        }
        // Example with a right edge R, gap g, size s and two stars: the centres are R+g-s/2 and
        // R-s/2, and the return value is R-s.
        return right - scale + gap;
    }

    // Pending Purchase Effects
    public void OnPurchase()
    {
        float flipTime = MagnetMaker.TextMagParams.ChangeWordFlipTime;
        // Taps stay off until FlipBack finishes.
        this.Magnet.TapPermitted = false;

        // Keeps the list busy through the flip and half of the show time, which also blocks
        // icon-selected flips.
        StoreManager.Freezer.CurList.MarkBusy( flipTime + StoreManager.Preso.ShowPurchaseTime*0.5f );
        this.DoFlip( flipTime );
        // The text swap lands at mid-flip, while the magnet is turned away.
        StartCoroutine( UpdateText( flipTime*0.5f, "Purchased!" ) );
        
        StartCoroutine( FlipBack( flipTime + StoreManager.Preso.ShowPurchaseTime,
            null ) );
    }
    
    private void DoFlip( float flipTime )
    {
        // Toss the magnet in the air and flip it over!
        mBounceStartHeight = MagnetTx.localPosition.y;
        // Spins the magnet a full turn about its own x axis while ValueTo feeds TossMagnet with 0
        // to 1 over the same time.
        iTween.RotateAdd( this.gameObject, iTween.Hash( 
            "x", 360, "time", flipTime, "space", Space.Self,
            "easeType", iTween.EaseType.easeInOutQuad ) );
        iTween.ValueTo( this.gameObject, iTween.Hash( "from", 0, "to", 1,
            "time", flipTime, "easetype", iTween.EaseType.linear,
            "onupdate","TossMagnet","onupdatetarget", this.gameObject ) );
    }
    
    private void TossMagnet( float s )
    {
        float bounceHeight = Magnet.magnetHeight*0.55f;
        // Folds progress into a triangle peaking at 0.5, then takes the square root. The height
        // peaks at 0.55 magnet heights at mid-flip; progress 0.25 gives about 0.71 of that peak.
        s *= 2.0f;       // Parabolic nature
        if ( s > 1.0f ) s = 2.0f - s;
        Vector3 loc = MagnetTx.localPosition;
        float sh = bounceHeight*Mathf.Sqrt(s);
        loc.y = mBounceStartHeight + sh;
        MagnetTx.localPosition = loc;
    }

    // Flips the magnet back and prepares its content for the given or selected item.
    private IEnumerator FlipBack( float delay, PowerEquipmentType ptt )
    {
        if ( delay > 0.0f )        yield return new WaitForSeconds( delay    );

        // With no item passed in, the current store selection is used.
        EquipmentType eq = ptt; 
        if ( eq == null )
            eq = StoreManager.SelectedItem;

        float flipTime = MagnetMaker.TextMagParams.ChangeWordFlipTime;
        StoreManager.Freezer.CurList.MarkBusy( flipTime );
        this.DoFlip( flipTime );
        AudioMixer.Play( "TileFlip", flipTime * 0.1f );
        // The content is rebuilt at mid-flip. A missing item leaves the "Purchased!" face in place
        // and logs a warning.
        yield return new WaitForSeconds( flipTime * 0.5f );

        if ( eq != null ) 
        {
            this.PrepareMagnet( eq.UpgradeLevel + 1, eq.PurchaseCost, eq.IsAffordable );
        }
        else
            Debug.LogWarning( "No Selected item!" );
        
        yield return new WaitForSeconds( flipTime * 0.5f );
        // Taps come back only after the second half of the flip.
        this.Magnet.TapPermitted = true;
    }
    
    private const float BorderFactor = 0.333f;
    
    private IEnumerator UpdateText( float delay, string replacementText )
    {
        if ( delay > 0.0f ) yield return new WaitForSeconds( delay );

        // Hides every star, the coin and the price, then places the replacement text against the
        // magnet's right edge.
        for ( int i = 0; i < StoreManager.instance.MAX_UPGRADE_LEVEL; i++ )
            UpgradeStars[ i ].gameObject.SetActive( false );
        this.CoinTx.gameObject.SetActive( false );
        this.PriceTx.gameObject.SetActive( false );
        this.MagnetText.text = replacementText;
        ColoredMagnet cm = Magnet.Magnet as ColoredMagnet;
        float offset = MagnetTextContents.GetBorder( cm );
        float right = Magnet.Magnet.magnetWidth * 0.5f;
        this.PositionText( MagnetText, cm, right, offset );
    }
    
    // Since we use coroutines we need to cancel pending flips when re-enabled.
    private void OnEnable()
    {
        StopAllCoroutines();
        if ( Magnet != null )
            Magnet.TapPermitted = true;
    }

    private void OnDisable()
    {
        // Forces Update to prepare the magnet again after the next enable.
        mPreparedEquip = null;
    }

	private void _StorePurchase( MessageStorePurchase msg )
	{
		OnPurchase();
	}
	
	private void _StoreIconSelected( MessageStoreIconSelected msg )
	{
		bool listBusy = StoreManager.Freezer.CurList.isBusy;
		// Selections made while the list is busy are ignored; otherwise the magnet flips to the
		// new icon's item at once.
		if ( !listBusy && msg.Icon != null )
			StartCoroutine( FlipBack( 0.0f, msg.Icon.EquipType as PowerEquipmentType ) );
	}

    public float PositionText( TextMesh Text, ColoredMagnet mag, float right, float offset )
    {
        // The text is anchored lower right, so x is the right edge of the text and z is its
        // baseline.
        Text.anchor = TextAnchor.LowerRight;
        Transform tx = Text.transform;
        
        float magHeight = mag.magnetHeight;
        // The baseline sits at the top of the coloured band (magnetColorRatio of the height above
        // the bottom), lowered by the font's space below the baseline.
        float z = magHeight * -0.5f + mag.magnetColorRatio*magHeight;
        FontHeights fontHeights = PlayAreaConstants.GetFontHeights( Text );
        float downShift = fontHeights.SpaceBelowBaseline( tx.localScale.x );
        z -= downShift;
        float x = right  - offset;
        tx.localPosition = new Vector3( x, PlayAreaConstants.MagnetTextDepth, z );

        // Returns the left edge, found by subtracting the rendered width of the text from its
        // right edge.
        return ( x - Text.renderer.bounds.size.x );
    }
    #endregion
}
